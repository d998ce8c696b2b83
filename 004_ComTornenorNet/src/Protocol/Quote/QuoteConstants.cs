/*
 * Collects the numeric and text codes of the quote protocol as constants on one class. CodeInfo's
 * masks split the 16-bit type values into market (top nibble), bourse (top byte) and kind (low
 * byte). The remaining values are RT_ codes, single-bit flags, period codes and text keys. Several
 * names share one value, so such names cannot both be case labels in one switch.
 */
using System;

namespace Com.Tornenor.Net.Protocol.Quote
{
    public class QuoteConstants
    {
        /// <summary>
        /// Under CodeInfo's masks, 0x1201 gives Market 0x1000, Bourse 0x1200 and Kind 0x01.
        /// MARKET_WF_INDEX and BOURSE_ARTWORK are both 0x1200, which has the same bourse and Kind
        /// 0x00.
        /// </summary>
        public const UInt16 MARKET_WF_INDEX = 0x1200;

        public const UInt16 MARKET_WF_SHARE = 0x1201;

        public const UInt16 MARKET_WF_SP = 0x1202;

        /// <summary>
        /// Only the low byte is set, so CodeInfo.Market and Bourse of 0x11 are both 0.
        /// </summary>
        public const UInt16 MARKET_WF_SELF = 0x11;

        /// <summary>
        /// 0x1000 sets only the top nibble, so it passes MARKET_MASK unchanged. Bourse codes such
        /// as 0x1100 and 0x1200 reduce to this Market value.
        /// </summary>
        public const UInt16 MARKET_ARTWORK = 0x1000;

        public const UInt16 BOURSE_ARTWORK = 0x1200;

        public const UInt16 MARKET_BLOCKINDEX = 0xA000;

        /// <summary>
        /// BOURSE_SHENWAN and BOURSE_HG are both 0x0100. This value has no market nibble, so its
        /// Market is 0 and its Bourse is 0x0100.
        /// </summary>
        public const UInt16 BOURSE_SHENWAN = 0x0100;

        public const UInt16 MARKET_CULTURAL = 0x3000;

        /// <summary>
        /// 0x1101 and 0x1102 differ from 0x1100 only in the kind byte, so all three share Bourse
        /// 0x1100 and have Kind 0x00, 0x01 and 0x02.
        /// </summary>
        public const UInt16 BOURSE_STOCK_SH = 0x1100;

        public const UInt16 BOURSE_STOCK_SH_A = 0x1101;

        public const UInt16 BOURSE_STOCK_SH_B = 0x1102;

        public const UInt16 BOURSE_STOCK_SYSBK = 0x1400;

        /// <summary>
        /// 0x1800 equals 0x1000 | USERDEF_BOURSE (0x0800).
        /// </summary>
        public const UInt16 BOURSE_STOCK_USERDEF = 0x1800;

        /// <summary>
        /// The kind values below fill the low byte that KIND_MASK keeps. KIND_INDEX and KIND_OTHER
        /// are both 0.
        /// </summary>
        public const UInt16 KIND_INDEX = 0x00;

        public const UInt16 KIND_STOCKA = 0x01;

        public const UInt16 KIND_STOCKB = 0x02;

        public const UInt16 KIND_BOND = 0x03;

        public const UInt16 KIND_FUND = 0x04;

        public const UInt16 KIND_THREEBOAD = 0x05;

        public const UInt16 KIND_SMALLSTOCK = 0x06;

        public const UInt16 KIND_PLACE = 0x07;

        public const UInt16 KIND_LOF = 0x08;

        public const UInt16 KIND_ETF = 0x09;

        public const UInt16 KIND_QuanZhen = 0x0A;

        public const UInt16 KIND_ZHUANZHAI = 0x0B;

        public const UInt16 KIND_HG = 0x0C;

        /// <summary>
        /// KIND_IPO and KIND_CYB are both 0x0D.
        /// </summary>
        public const UInt16 KIND_IPO = 0x0D;

        public const UInt16 KIND_OtherIndex = 0x0E;

        public const UInt16 SC_Others = 0x0F;

        public const UInt16 KIND_USERDEFINE = 0x10;

        public const UInt16 KIND_OPENFUND = 0x11;

        public const UInt16 KIND_VOTE = 0x12;

        public const UInt16 KIND_CYB = 0x0D;

        /// <summary>
        /// The HK bourses 0x2100, 0x2200 and 0x2300 all reduce to this Market value under
        /// MARKET_MASK.
        /// </summary>
        public const UInt16 MARKET_HK = 0x2000;

        public const UInt16 BOURSE_HKMAIN = 0x2100;

        public const UInt16 BOURSE_HKGE = 0x2200;

        public const UInt16 BOURSE_HKINDEX = 0x2300;

        /// <summary>
        /// HK_KIND_ values 0x00 to 0x04 repeat the numbers of KIND_INDEX through KIND_FUND.
        /// </summary>
        public const UInt16 HK_KIND_BOND = 0x00;

        public const UInt16 HK_KIND_BWRT = 0x01;

        public const UInt16 HK_KIND_EQTY = 0x02;

        public const UInt16 HK_KIND_TRST = 0x03;

        public const UInt16 HK_KIND_WRNT = 0x04;

        public const UInt16 BOURSE_CULTURAL_CLUMP = 0x3100;

        public const UInt16 BOURSE_CULTURAL_DYN = 0x3200;

        public const UInt16 MARKET_FUTURES = 0x4000;

        public const UInt16 KIND_OTHER = 0x0000;

        /// <summary>
        /// 0x000F has all four low bits set, and SC_Others has the same value.
        /// </summary>
        public const UInt16 KIND_MARKET = 0x000F;

        public const UInt16 MARKET_SPOTS = 0x6000;

        /// <summary>
        /// BOURSE_SPOTS_SGE and BOURSE_SGE_GOLD are both 0x6100. The spot bourses step 0x0100 from
        /// 0x6100 to 0x6600 under Market 0x6000.
        /// </summary>
        public const UInt16 BOURSE_SPOTS_SGE = 0x6100;

        public const UInt16 BOURSE_SPOTS_CSEC = 0x6200;

        public const UInt16 BOURSE_SPOTS_SPEX = 0x6300;

        public const UInt16 BOURSE_SPOTS_SSEC = 0x6400;

        public const UInt16 BOURSE_SPOTS_BOCE = 0x6500;

        public const UInt16 BOURSE_SPOTS_SHME = 0x6600;

        public const UInt16 BOURSE_HG = 0x0100;

        public const UInt16 BOURSE_SGE_GOLD = 0x6100;

        public const UInt16 BOURSE_FUTURES_DALIAN = 0x4100;

        /// <summary>
        /// Futures kinds restart at 1 under each bourse. The same number, such as 0x0001, has a
        /// different name under 0x4100, 0x4200, 0x4300 and 0x4500.
        /// </summary>
        public const UInt16 KIND_BEAN = 0x0001;

        public const UInt16 KIND_YUMI = 0x0002;

        public const UInt16 KIND_SHIT = 0x0003;

        public const UInt16 KIND_DZGY = 0x0004;

        public const UInt16 KIND_DZGY2 = 0x0005;

        public const UInt16 KIND_DOUYOU = 0x0006;

        public const UInt16 KIND_JYX = 0x0007;

        public const UInt16 KIND_ZLY = 0x0008;

        /// <summary>
        /// KIND_JLYX and KIND_YJJT are both 0x000B.
        /// </summary>
        public const UInt16 KIND_JLYX = 0x000B;

        public const UInt16 KIND_YJJT = 0x000B;

        public const UInt16 BOURSE_FUTURES_SH = 0x4200;

        public const UInt16 KIND_METAL = 0x0001;

        public const UInt16 KIND_RUBBER = 0x0002;

        public const UInt16 KIND_FUEL = 0x0003;

        /// <summary>
        /// Kind numbers under a bourse have gaps: 0x0004 has no name under BOURSE_FUTURES_SH, and
        /// 0x0007 has none under BOURSE_FUTURES_ZHZHOU.
        /// </summary>
        public const UInt16 KIND_GOLD = 0x0005;

        public const UInt16 BOURSE_FUTURES_ZHZHOU = 0x4300;

        public const UInt16 KIND_XIAOM = 0x0001;

        public const UInt16 KIND_MIANH = 0x0002;

        public const UInt16 KIND_BAITANG = 0x0003;

        public const UInt16 KIND_PTA = 0x0004;

        public const UInt16 KIND_CZY = 0x0005;

        public const UInt16 KIND_ZXD = 0x0006;

        public const UInt16 KIND_XINMAI = 0x0008;

        public const UInt16 BOURSE_FUTURES_ZHJIN = 0x4500;

        public const UInt16 KIND_GUZHI = 0x0001;

        public const UInt16 KIND_GUZHIJIACHA = 0x0002;

        public const UInt16 KIND_GUZHIJICHA = 0x0003;

        public const UInt16 KIND_GUZHI_BOND = 0x0004;

        public const UInt16 MARKET_WP = 0x5000;

        /// <summary>
        /// These bourse values step 0x10 within one bourse byte. For example, 0x5110 masked with
        /// BOURSE_MASK gives 0x5100, the same Bourse as BOURSE_WP_GLOBAL_INDEX, with Kind 0x10.
        /// BOURSE_WP_HLAEXZS, 0x5210, yields Bourse 0x5200.
        /// </summary>
        public const UInt16 BOURSE_WP_GLOBAL_INDEX = 0x5100;

        public const UInt16 BOURSE_WP_HSZS = 0x5110;

        public const UInt16 BOURSE_WP_GZ = 0x5120;

        public const UInt16 BOURSE_WP_TZ = 0x5130;

        public const UInt16 BOURSE_WP_HGZS = 0x5140;

        public const UInt16 BOURSE_WP_TGZS = 0x5150;

        public const UInt16 BOURSE_WP_AZZS = 0x5160;

        public const UInt16 BOURSE_WP_FLBZS = 0x5170;

        public const UInt16 BOURSE_WP_XJPHXSBZS = 0x5180;

        public const UInt16 BOURSE_WP_MLXYZS = 0x5190;

        public const UInt16 BOURSE_WP_RJZS = 0x51A0;

        public const UInt16 BOURSE_WP_YNZS = 0x51B0;

        public const UInt16 BOURSE_WP_MZ = 0x51C0;

        public const UInt16 BOURSE_WP_LDZS = 0x51D0;

        public const UInt16 BOURSE_WP_DGZS = 0x51E0;

        public const UInt16 BOURSE_WP_BLZS = 0x51F0;

        public const UInt16 BOURSE_WP_HLAEXZS = 0x5210;

        public const UInt16 BOURSE_WP_FRGNFUTURES_LBOUND = 0x5300;

        public const UInt16 BOURSE_WP_FRGNFUTURES_UBOUND = 0x5400;

        /// <summary>
        /// These codes run from 0x0310 to 0x0460 in steps of 0x10 and set no market nibble, so
        /// CodeInfo.Market of each of them is 0.
        /// </summary>
        public const UInt16 WP_FRGNFUTURES_CME = 0x0310;

        public const UInt16 WP_FRGNFUTURES_ICE = 0x0320;

        public const UInt16 WP_FRGNFUTURES_IDEM = 0x0330;

        public const UInt16 WP_FRGNFUTURES_LIFFE = 0x0340;

        public const UInt16 WP_FRGNFUTURES_LME = 0x0350;

        public const UInt16 WP_FRGNFUTURES_MEFF = 0x0360;

        public const UInt16 WP_FRGNFUTURES_MONTREAL = 0x0370;

        public const UInt16 WP_FRGNFUTURES_NYBOT = 0x0380;

        public const UInt16 WP_FRGNFUTURES_OSE = 0x0390;

        public const UInt16 WP_FRGNFUTURES_SFE = 0x03A0;

        public const UInt16 WP_FRGNFUTURES_SGX = 0x03B0;

        public const UInt16 WP_FRGNFUTURES_CME_E_DOLLAR = 0x03C0;

        public const UInt16 WP_FRGNFUTURES_TIFFE = 0x03D0;

        public const UInt16 WP_FRGNFUTURES_TOCOM = 0x03E0;

        public const UInt16 WP_FRGNFUTURES_TSE = 0x03F0;

        public const UInt16 WP_FRGNFUTURES_CURRENEX = 0x0400;

        public const UInt16 WP_FRGNFUTURES_DGCX = 0x0410;

        public const UInt16 WP_FRGNFUTURES_DME = 0x0420;

        public const UInt16 WP_FRGNFUTURES_ECBOT = 0x0430;

        public const UInt16 WP_FRGNFUTURES_ENEXTVF = 0x0440;

        public const UInt16 WP_FRGNFUTURES_EUREX = 0x0450;

        public const UInt16 WP_FRGNFUTURES_GAIN_FX = 0x0460;

        /// <summary>
        /// Values from 0x8000 up, such as this one, MARKET_FUND 0x9000 and MARKET_BLOCKINDEX
        /// 0xA000, exceed short.MaxValue. They fit only in an unsigned 16-bit type like the one
        /// used here.
        /// </summary>
        public const UInt16 MARKET_FOREX = 0x8000;

        public const UInt16 BOURSE_FOREX = 0x8100;

        public const UInt16 MARKET_FUND = 0x9000;

        /// <summary>
        /// 0x8FFE and 0x8001 set the top bit, unlike the 0x01xx to 0x0Fxx groups of RT_ codes
        /// below.
        /// </summary>
        public const UInt16 RT_COMPASKDATA = 0x8FFE;

        public const UInt16 RT_ZIPDATA = 0x8001;

        /// <summary>
        /// RT_JAVA_MARK, RT_WINCE_MARK and RT_NOTZIP are single bits, 0x0010, 0x0020 and 0x0040,
        /// with a zero high byte.
        /// </summary>
        public const UInt16 RT_JAVA_MARK = 0x0010;

        public const UInt16 RT_WINCE_MARK = 0x0020;

        public const UInt16 RT_NOTZIP = 0x0040;

        /// <summary>
        /// RT_ codes are grouped by high byte, for example 0x0101 to 0x0132 here and 0x0201 to
        /// 0x021a below. Within a group they are not listed in numeric order.
        /// </summary>
        public const UInt16 RT_LOGIN_COMMODITIES = 0x0120;

        public const UInt16 RT_INITIALINFO = 0x0101;

        public const UInt16 RT_LOGIN = 0x0102;

        public const UInt16 RT_SERVERINFO = 0x0103;

        public const UInt16 RT_BULLETIN = 0x0104;

        public const UInt16 RT_PARTINITIALINFO = 0x0105;

        public const UInt16 RT_ETF_INIT = 0x0106;

        public const UInt16 RT_LOGIN_HK = 0x0107;

        public const UInt16 RT_LOGIN_FUTURES = 0x0108;

        public const UInt16 RT_LOGIN_FOREIGN = 0x0109;

        public const UInt16 RT_LOGIN_WP = 0x010A;

        public const UInt16 RT_LOGIN_CULTURAL = 0x0123;

        public const UInt16 RT_LOGIN_INFO = 0x010B;

        public const UInt16 RT_CHANGE_PWD = 0x010C;

        public const UInt16 RT_SERVERINFO2 = 0x010E;

        public const UInt16 RT_LOGIN_FOREIGN_FUTURES = 0x0121;

        public const UInt16 RT_INC_INITIALINFO = 0x0132;

        public const UInt16 RT_REALTIME_EXT = 0x020f;

        public const UInt16 RT_REALTIME = 0x0201;

        public const UInt16 RT_DYNREPORT = 0x0202;

        public const UInt16 RT_REPORTSORT = 0x0203;

        public const UInt16 RT_GENERALSORT = 0x0204;

        public const UInt16 RT_GENERALSORT_EX = 0x0205;

        public const UInt16 RT_SEVER_EMPTY = 0x0206;

        public const UInt16 RT_SERVER_CALCULATE = 0x0207;

        public const UInt16 RT_ANS_BYTYPE = 0x0208;

        public const UInt16 RT_QHMM_REALTIME = 0x0209;

        public const UInt16 RT_LEVEL_REALTIME = 0x020A;

        public const UInt16 RT_DYNAUCTION_TICK = 0x021a;

        public const UInt16 RT_DYNAUCTION_REALTIME = 0x0219;

        public const UInt16 RT_TREND_EXT = 0x030B;

        public const UInt16 RT_TREND = 0x0301;

        public const UInt16 RT_ADDTREND = 0x0302;

        public const UInt16 RT_BUYSELLPOWER = 0x0303;

        public const UInt16 RT_HISTREND = 0x0304;

        public const UInt16 RT_TICK = 0x0305;

        public const UInt16 RT_ETF_TREND = 0x0306;

        public const UInt16 RT_ETF_NOWDATA = 0x0307;

        public const UInt16 RT_ETF_TREND_TECH = 0x0308;

        public const UInt16 RT_HISTREND_INDEX = 0x0309;

        /// <summary>
        /// 0x0411 and 0x0412 lie beyond the other 0x04xx codes, which run from 0x0401 to 0x040F.
        /// </summary>
        public const UInt16 RT_FILEDOWNLOAD = 0x0401;

        public const UInt16 RT_TECHDATA_EX = 0x0402;

        public const UInt16 RT_TECHDATA_BIGINT = 0x0411;

        public const UInt16 RT_TECHDATA_RANGE_BIGINT = 0x0412;

        public const UInt16 RT_DATA_WEIHU = 0x0403;

        public const UInt16 RT_FILEDOWNLOAD2 = 0x0404;

        public const UInt16 RT_FILED_CFG = 0x0405;

        public const UInt16 RT_FILL_DATA = 0x0406;

        public const UInt16 RT_STOCK_BLOCK = 0x040F;

        public const UInt16 RT_SIMPLE_INITINFO = 0x040A;

        public const UInt16 RT_SIMPLE_STOCKINFO = 0x040B;

        public const UInt16 RT_SIMPLE_FINANCE = 0x040C;

        public const UInt16 RT_TEXTDATAWITHINDEX_PLUS = 0x0501;

        public const UInt16 RT_TEXTDATAWITHINDEX_NEGATIVE = 0x0502;

        public const UInt16 RT_BYINDEXRETDATA = 0x0503;

        public const UInt16 RT_USERTEXTDATA = 0x0504;

        public const UInt16 RT_FILEREQUEST = 0x0505;

        public const UInt16 RT_FILESimplify = 0x0506;

        public const UInt16 RT_ATTATCHDATA = 0x0507;

        public const UInt16 RT_STOCKTICK = 0x0601;

        public const UInt16 RT_BUYSELLORDER = 0x0602;

        public const UInt16 RT_LIMITTICK = 0x0603;

        public const UInt16 RT_HISTORYTICK = 0x0604;

        public const UInt16 RT_STOCKTICK_SEARCH = 0x060C;

        public const UInt16 RT_CURRDAY_STOCKTICK = 0x0612;

        public const UInt16 RT_MAJORINDEXTICK = 0x0605;

        public const UInt16 RT_VALUE = 0x0606;

        public const UInt16 RT_BUYSELLORDER_HK = 0x0607;

        public const UInt16 RT_BUYSELLORDER_FUTURES = 0x0608;

        public const UInt16 RT_VALUE_HK = 0x0609;

        public const UInt16 RT_VALUE_FUTURES = 0x060a;

        public const UInt16 RT_TOTAL = 0x060b;

        public const UInt16 RT_LEAD = 0x0702;

        public const UInt16 RT_MAJORINDEXTREND = 0x0703;

        public const UInt16 RT_MAJORINDEXADL = 0x0704;

        public const UInt16 RT_MAJORINDEXDBBI = 0x0705;

        public const UInt16 RT_MAJORINDEXBUYSELL = 0x0706;

        public const UInt16 RT_CURRENTFINANCEDATA = 0x0801;

        public const UInt16 RT_HISFINANCEDATA = 0x0802;

        public const UInt16 RT_EXRIGHT_DATA = 0x0803;

        public const UInt16 RT_HK_RECORDOPTION = 0x0804;

        public const UInt16 RT_BROKER_HK = 0x0805;

        public const UInt16 RT_BLOCK_DATA = 0x0806;

        public const UInt16 RT_STATIC_HK = 0x0807;

        public const UInt16 RT_MASSDATA = 0x0901;

        public const UInt16 RT_SERVERTIME = 0x0902;

        public const UInt16 RT_KEEPACTIVE = 0x0903;

        public const UInt16 RT_TEST = 0x0904;

        public const UInt16 RT_TESTSRV = 0x0905;

        public const UInt16 RT_AUTOPUSH_EXT = 0x0A0F;

        public const UInt16 RT_AUTOPUSH = 0x0A01;

        public const UInt16 RT_DYNAUCTION_AUTOPUSH = 0x0A18;

        /// <summary>
        /// RT_ASSIST_QUERY is listed among the 0x0Axx codes, but its value, 0x0218, belongs to the
        /// 0x02xx group.
        /// </summary>
        public const UInt16 RT_ASSIST_QUERY = 0x0218;

        public const UInt16 RT_AUTOPUSHSIMP = 0x0A02;

        public const UInt16 RT_REQAUTOPUSH = 0x0A03;

        public const UInt16 RT_ETF_AUTOPUSH = 0x0A04;

        public const UInt16 RT_AUTOBROKER_HK = 0x0A05;

        public const UInt16 RT_AUTOTICK_HK = 0x0A06;

        public const UInt16 RT_AUTOPUSH_QH = 0x0A07;

        public const UInt16 RT_PUSHREALTIMEINFO = 0x0A08;

        public const UInt16 RT_RAW_AUTOPUSH = 0x0A09;

        public const UInt16 RT_QHMM_AUTOPUSH = 0x0A0A;

        public const UInt16 RT_LEVEL_AUTOPUSH = 0x0A0B;

        public const UInt16 RT_UPDATEDFINANCIALDATA = 0x0B01;

        public const UInt16 RT_SYNCHRONIZATIONDATA = 0x0B02;

        public const UInt16 RT_Send_Notice = 0x0C01;

        public const UInt16 RT_Send_ScrollText = 0x0C02;

        public const UInt16 RT_Change_program = 0x0C03;

        public const UInt16 RT_Send_File_Data = 0x0C04;

        public const UInt16 RT_INFODATA_TRANSMIT = 0x0C0A;

        public const UInt16 RT_WINCE_FIND = 0x0E01;

        public const UInt16 RT_WINCE_UPDATE = 0x0E02;

        public const UInt16 RT_WINCE_ZIXUN = 0x0E03;

        public const UInt16 RT_NoteMsgData = 0x0C09;

        public const UInt16 RT_ShouPanDone = 0x0D01;

        public const UInt16 RT_Srv_SrvStatus = 0x0F01;

        /// <summary>
        /// The fifteen YLS_ values from here to YLS_SendLoginData are each a single bit, and no two
        /// are equal. Any set of them can be combined with | and tested with &amp;.
        /// </summary>
        public const UInt16 YLS_HXTRANSTYPE_ = 0x0001;

        public const UInt16 YLS_HANDSOMETRANSTYPE_ = 0x0002;

        public const UInt16 YLS_HANDSOMESOURCETRANS_ = 0x0004;

        public const UInt16 YLS_CURTYPE = 0x0008;

        public const UInt16 YLS_NotSendPacketTest = 0x0100;

        public const UInt16 YLS_DFXComm = 0x0200;

        public const UInt16 YLS_TestConnect = 0x0400;

        public const UInt16 YLS_User_Pwd = 0x0800;

        public const UInt16 YLS_NotUser = 0x1000;

        public const UInt16 YLS_NotZip = 0x2000;

        public const UInt16 YLS_RawRecSend = 0x4000;

        public const UInt16 YLS_HttpRecSend = 0x8000;

        /// <summary>
        /// These three fill bits 0x0010 to 0x0040, which the values above leave free. 0x0080 is the
        /// one bit of the sixteen that none of the fifteen uses.
        /// </summary>
        public const UInt16 YLS_RecRaw = 0x0010;

        public const UInt16 YLS_RecDataWriteFile = 0x0020;

        public const UInt16 YLS_SendLoginData = 0x0040;

        /// <summary>
        /// YLS_OPEN_LOGIN, YLS_OPEN_SET and YLS_OPEN_REFRESH reuse bits 0x0001 to 0x0004, so they
        /// share values with the first three YLS_ flags above.
        /// </summary>
        public const UInt16 YLS_OPEN_LOGIN = 0x0001;

        public const UInt16 YLS_OPEN_SET = 0x0002;

        public const UInt16 YLS_OPEN_REFRESH = 0x0004;

        /// <summary>
        /// The four option bytes are distinct single bits: 0x01, 0x02, 0x04 and 0x08.
        /// </summary>
        public const  byte Notice_Option_WinCE = 0x01;

        public const byte Notice_Option_SaveSrv = 0x02;

        public const byte Login_Option_Password = 0x04;

        public const  byte Login_Option_NotCheck = 0x08;

        /// <summary>
        /// Period codes are not single bits. The 5- to 120-minute periods step 0x10 from 0x30 to
        /// 0x70, week and month follow at 0x80 and 0x90, and PERIOD_TYPE_MINUTE1 is 0xC0. Numeric
        /// order therefore does not match period length.
        /// </summary>
        public const UInt16 PERIOD_TYPE_DAY = 0x0010;

        public const UInt16 PERIOD_TYPE_MINUTE1 = 0x00C0;

        public const UInt16 PERIOD_TYPE_MINUTE5 = 0x0030;

        public const UInt16 PERIOD_TYPE_MINUTE15 = 0x0040;

        public const UInt16 PERIOD_TYPE_MINUTE30 = 0x0050;

        public const UInt16 PERIOD_TYPE_MINUTE60 = 0x0060;

        public const UInt16 PERIOD_TYPE_MINUTE120 = 0x0070;

        public const UInt16 PERIOD_TYPE_WEEK = 0x0080;

        public const UInt16 PERIOD_TYPE_MONTH = 0x0090;

        /// <summary>
        /// SECTION_SPECIAL_PATH begins with SECTION_SPECIAL_PATH_START, so a prefix test on the
        /// latter also matches it.
        /// </summary>
        public const string SECTION_SPECIAL_PATH = "资讯路径-特色资讯";

        public const string SECTION_SPECIAL_PATH_START = "资讯路径-";

        public const string INFO_PATH_KEY_F10_SH = "上证F10资讯路径";

        public const string INFO_PATH_KEY_F10_SZ = "深证F10资讯路径";

        public const string INFO_PATH_KEY_F10_QH = "期货F10资讯路径";

        public const string INFO_PATH_KEY_TREND_SH = "上证分时资讯路径";

        public const string INFO_PATH_KEY_TREND_SZ = "深证分时资讯路径";

        public const string INFO_PATH_KEY_TECH_SH = "上证盘后资讯路径";

        public const string INFO_PATH_KEY_TECH_SZ = "深证盘后资讯路径";

        /// <summary>
        /// Exchange types are one-character strings. EXCHANGE_TYPE_CYB and EXCHANGE_TYPE_SHENZHEN
        /// are both "2".
        /// </summary>
        public const string EXCHANGE_TYPE_UNDEFINED = "0";

        public const string EXCHANGE_TYPE_SHANGHAI = "1";

        public const string EXCHANGE_TYPE_SHENZHEN = "2";

        public const string EXCHANGE_TYPE_CYB = "2";

        public const string EXCHANGE_TYPE_SHANGHAI_B = "D";

        public const string EXCHANGE_TYPE_SHENZHEN_B = "H";

        /// <summary>
        /// Because it is const, needAnalysis cannot be changed at run time, and an if on it always
        /// takes the true branch.
        /// </summary>
        public const bool needAnalysis = true;

        public const UInt16 USERDEF_BOURSE = 0x0800;

        /// <summary>
        /// 0xF00 covers the whole second nibble: the bits BOURSE_MASK keeps that MARKET_MASK leaves
        /// out.
        /// </summary>
        public const UInt16 BLK_COMPONENT = 0xF00;
    }
}
