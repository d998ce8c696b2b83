/*
 * Turns a quote packet body into a typed answer object chosen by its leading two-byte message id.
 * The id is read through a scratch copy of the offset, so each answer constructor receives an
 * offset that still points at the id. Several ids map to the same class, and id 0x8001 marks a
 * compressed envelope whose unpacked stream is dispatched again from offset 0. Unknown ids still
 * produce a generic QuoteAnswerData. Because BuildAnswerData is virtual, both Unpack methods of
 * QuotePack reach this override instead of the base method, which only wraps the bytes.
 */
using System;
using Com.Tornenor.Net.Message;
using Com.Tornenor.Net.Protocol.Quote;
using Com.Tornenor.Net.Protocol.Quote.AutoPush;
using Com.Tornenor.Net.Protocol.Quote.Candlestick;
using Com.Tornenor.Net.Protocol.Quote.File;
using Com.Tornenor.Net.Protocol.Quote.Finance;
using Com.Tornenor.Net.Protocol.Quote.GeneralSort;
using Com.Tornenor.Net.Protocol.Quote.Info;
using Com.Tornenor.Net;
using Com.Tornenor.Net.Protocol.Quote.Init;
using Com.Tornenor.Net.Protocol.Quote.Login;
using Com.Tornenor.Net.Protocol.Quote.Realtime;
using Com.Tornenor.Net.Protocol.Quote.Realtime.Ext;
using Com.Tornenor.Net.Protocol.Quote.ReportSort;
using Com.Tornenor.Net.Protocol.Quote.Server;
using Com.Tornenor.Net.Protocol.Quote.Server.Calc;
using Com.Tornenor.Net.Protocol.Quote.StockTick;
using Com.Tornenor.Net.Protocol.Quote.Trend;
using Com.Tornenor.Net.Utilities;

namespace Com.Tornenor.Net.Message.Quote
{
    public class QuoteMessagePack : QuotePack
    {
        protected override IMessage BuildAnswerData(byte[] buffer, int offset)
        {
            QuoteAnswerData answerData = null;
            // GetUInt16 advances offset2, which is then discarded; offset itself must stay on the
            // id for the constructors below.
            int offset2 = offset;
            ushort msgId = buffer.GetUInt16(ref offset2);

            switch (msgId)
            {
                case 0x0101:      //初始化
                    answerData = new AnsInitialData(buffer, offset);
                    break;
                case 0x0102:     //登录
                // These ids are all parsed with the same AnsLogin class as 0x0102.
                case 0x0107:
                case 0x0108:
                case 0x0109:
                case 0x010A:
                case 0x0120:
                    answerData = new AnsLogin(buffer, offset);
                    break;
                case 0x0103:   //服务器信息
                    answerData = new AnsServerInfo(buffer, offset);
                    break;
                case 0x0201:    //实时行情表
                    answerData = new AnsRealTime(buffer, offset);
                    break;
                case 0x020F:    //实时行情表扩展
                    answerData = new AnsRealTimeExt(buffer, offset);
                    break;
                case 0x0402:   //日线历史数据
                    answerData = new AnsDayData(buffer, offset);
                    break;
                case 0x0411: //带成交量大于32位整数类型的日线历史数据
                    answerData = new AnsDayDataBigInt(buffer, offset);
                    break;
                case 0x0301:     //走势数据
                    answerData = new AnsTrendData(buffer, offset);
                    break;
                case 0x0304:     //历史分时数据
                    answerData = new AnsHisTrend(buffer, offset);
                    break;
                case 0x0501: //基本资料返回
                case 0x0502:
                case 0x0503:
                case 0x0505:
                case 0x0507:
                case 0x0806:
                    answerData = new AnsTextData(buffer, offset);
                    break;
                case 0x0811:    //财务数据
                    // The text answer is parsed first, and its Data is cast to InfoAttachedData,
                    // which throws InvalidCastException if it is another type. The attached Stream
                    // is then parsed as AnsFinanceData from offset 0.
                    var textData = new AnsTextData(buffer, offset);
                    answerData = new AnsFinanceData(((InfoAttachedData)textData.Data).Stream, 0);
                    break;
                case 0x0205:     //板块指数排名
                    answerData = new AnsGeneralSort(buffer, offset);
                    break;
                case 0x0203:     //排名引擎
                    answerData = new AnsReportData(buffer, offset);
                    break;
                case 0x0801:    //当前财务数据
                    answerData = new AnsCurrentFinance(buffer, offset);
                    break;
                case 0x0802:    //历史财务数据
                    answerData = new AnsHisFinance(buffer, offset);
                    break;
                case 0x0601: //个股异动
                case 0x0603:
                case 0x0604:
                    answerData = new AnsStockTick(buffer, offset);
                    break;
                case 0x0612:   //个股异动（扩展）
                    answerData = new AnsStockTickEx(buffer, offset);
                    break;
                case 0x060C:    //查找逐笔成交
                    answerData = new AnsTransSearch(buffer, offset);
                    break;
                case 0x0702:  //领先指标
                    answerData = new AnsLeadData(buffer, offset);
                    break;
                case 0x0401:
                case 0x0404:    //文件下载
                    answerData = new AnsFileTransferData(buffer, offset);
                    break;
                case 0x0A01:    //行情推送数据
                    answerData = new AnsAutoPushData(buffer, offset);
                    break;
                case 0x0207://服务器计算公式
                    answerData = new AnsServerCalculate(buffer, offset);
                    break;
                case 0x0902://服务器时间
                    answerData = new AnsServerTime(buffer, offset);
                    break;
                case 0x8001:
                    // The envelope's Stream is a standalone buffer, so the recursive call starts
                    // at 0, and a nested 0x8001 would be unwrapped again.
                    var data = new TransZipData(buffer, offset);
                    if (data.Success)
                        return BuildAnswerData(data.Stream, 0);
                    // If unpacking did not succeed, answerData is still null here and the method
                    // returns null.
                    break;
                default:
                    // An unknown id still yields an answer that carries the id, so callers can see
                    // which message arrived.
                    answerData = new QuoteAnswerData(msgId);
                    // The byte right after the two-byte id, at offset + 2, becomes DataHead.Index;
                    // the guard skips this only for buffers of two bytes or fewer.
                    if (buffer.Length > 2)
                    {
                        answerData.DataHead.Index = buffer[offset + 2];
                    }
                    break;
            }
            return answerData;
        }
    }
}
