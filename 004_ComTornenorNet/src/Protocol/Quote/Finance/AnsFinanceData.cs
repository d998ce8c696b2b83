/*
 * Parses financial data that QuoteMessagePack takes from the attached stream of a text answer,
 * producing 166-byte FinanceData records keyed by code. The constructor assigns a DataHead for id
 * 0x0801, the id AnsCurrentFinance is dispatched on, and keeps the buffer as Stream before
 * parsing. Construct skips 8 bytes and reads as many whole records as the remaining length holds;
 * there is no count field, and a trailing partial record is ignored. Each record has a 2-byte
 * type, 2 reserved bytes, a 6-byte code and 39 floats, and named constants give the float slot
 * numbers.
 */
using System;
using System.Text;
using Com.Tornenor.Net.Utilities;
using System.Collections.Generic;


namespace Com.Tornenor.Net.Protocol.Quote.Finance
{
    public class AnsFinanceData : QuoteAnswerData
    {
        /// <summary>
        /// With no base initializer this runs the base's parameterless constructor, then sets
        /// DataHead and Stream itself before calling Construct.
        /// </summary>
        public AnsFinanceData(byte[] buffer, int offset = 0)
        {
            DataHead = new DataHead(0x0801);
            Stream = buffer;
            Construct(buffer, offset);
        }

        protected override void Construct(byte[] buffer, int offset)
        {
            base.Construct(buffer, offset);

            // The first 8 bytes are skipped unread.
            offset += 8;
            FinanceData = new Dictionary<string, FinanceData>();
            // The count comes from the length, and any remainder is discarded. With offset 8 and a
            // 348-byte stream, (348 - 8) / 166 gives 2 records and 8 bytes are left over.
            Size = (short)((buffer.Length - offset) / Com.Tornenor.Net.Protocol.Quote.Finance.FinanceData.LENGTH);
            for (int i = 0; i < Size; i++)
            {
                var data = new FinanceData(buffer, offset);
                offset += Com.Tornenor.Net.Protocol.Quote.Finance.FinanceData.LENGTH;
                // A code seen twice keeps its last record.
                FinanceData[data.Code] = data;
            }
        }

        public Dictionary<string, FinanceData> FinanceData
        {
            get;
            protected set;
        }

        public short Size
        {
            get;
            protected set;
        }

        /// <summary>
        /// Construct does not fill this, so it keeps its default of 0.
        /// </summary>
        public short Reserved
        {
            get;
            protected set;
        }

        /// <summary>
        /// A null code returns null; a code absent from FinanceData throws KeyNotFoundException.
        /// </summary>
        public FinanceData this[string code]
        {
            get
            {
                if (code == null)
                    return null;
                return FinanceData[code];
            }
        }
    }

    /// <summary>
    /// Holds one fixed-length record. The named constants are slot numbers into the 39-value array,
    /// read with getValue. For example, getValue(FinanceData.FINANCE_TOTAL_ASSETS) returns
    /// data[11], and slots 0 and 1 have no named constant.
    /// </summary>
    public class FinanceData
    {
        /// <summary>
        /// 财务指标长度
        /// </summary>
        public const int LENGTH = 2 + 2 + 6 + 39 * 4;

        /// <summary>
        /// 总股本
        /// </summary>
        public const int CAPITALIZATION_TOTAL = 0x02;
        /// <summary>
        /// 国家股
        /// </summary>
        public const int CAPITALIZATION_NATIONAL = 0x03;
        /// <summary>
        /// 发起人法人股
        /// </summary>
        public const int CAPITALIZATION_INITIATOR = 0x04;
        /// <summary>
        /// 境外法人股
        /// </summary>
        public const int CAPITALIZATION_CORPORATION = 0x05;
        /// <summary>
        /// B股
        /// </summary>
        public const int CAPITALIZATION_B = 0x06;
        /// <summary>
        /// H股
        /// </summary>
        public const int CAPITALIZATION_H = 0x07;
        /// <summary>
        /// A通过H股占总股本的比例
        /// </summary>
        public const int CAPITALIZATION_PASS_A = 0x08;
        /// <summary>
        /// 内部职工股
        /// </summary>
        public const int CAPITALIZATION_EMPLOYEE = 0x09;
        /// <summary>
        /// A转H股数
        /// </summary>
        public const int CAPITALIZATION_A2_GIVE = 0x0A;
        /// <summary>
        /// 总资产
        /// </summary>
        public const int FINANCE_TOTAL_ASSETS = 0x0B;
        /// <summary>
        /// 流动资产合计
        /// </summary>
        public const int FINANCE_CURRENT_ASSETS = 0x0C;
        /// <summary>
        /// 固定资产合计
        /// </summary>
        public const int FINANCE_CAPITAL_ASSETS = 0x0D;
        /// <summary>
        /// 无形及其他资产净额
        /// </summary>
        public const int FINANCE_UNBODIED_ASSETS = 0x0E;
        /// <summary>
        /// 长期投资合计
        /// </summary>
        public const int FINANCE_LONG_INVESTMENT = 0x0F;
        /// <summary>
        /// 流动负债合计
        /// </summary>
        public const int FINANCE_CURRENT_LIABILITIES = 0x10;
        /// <summary>
        /// 长期负债合计
        /// </summary>
        public const int FINANCE_LONG_LIABILITIES = 0x11;
        /// <summary>
        /// 资本公积金
        /// </summary>
        public const int FINANCE_CAPITAL_ACCFUND = 0x12;
        /// <summary>
        /// 每股公积金（元）
        /// </summary>
        public const int FINANCE_PERSTOCK_ACCFUND = 0x13;
        /// <summary>
        /// 股东权益合计（不含少数股东权益）
        /// </summary>
        public const int FINANCE_PARTNER_RIGHT = 0x14;
        /// <summary>
        /// 营业收入
        /// </summary>
        public const int FINANCE_MAIN_INCOME = 0x15;
        /// <summary>
        /// 营业利润
        /// </summary>
        public const int FINANCE_MAIN_PROFIT = 0x16;
        /// <summary>
        /// 其他业务利润
        /// </summary>
        public const int FINANCE_OTHER_PROFIT = 0x17;
        /// <summary>
        /// 投资收益
        /// </summary>
        public const int FINANCE_TAKING_PROFIT = 0x18;
        /// <summary>
        /// 补贴收入
        /// </summary>
        public const int FINANCE_YIELD = 0x19;
        /// <summary>
        /// 营业外收支净额
        /// </summary>
        public const int FINANCE_SUBSIDY = 0x1A;
        /// <summary>
        /// 其他收入
        /// </summary>
        public const int FINANCE_OTHER_INCOME = 0x1B;
        /// <summary>
        /// 以前年度损益调整
        /// </summary>
        public const int FINANCE_LAST_PROFIT_LOSS = 0x1C;
        /// <summary>
        /// 利润总额（净利润+少数股东损益）
        /// </summary>
        public const int FINANCE_TOTAL_PROFIT = 0x1D;
        /// <summary>
        /// 净利润（税后利润）
        /// </summary>
        public const int FINANCE_SCOT_PROFIT = 0x1E;
        /// <summary>
        /// 未分配利润
        /// </summary>
        public const int FINANCE_RETAINED_PROFITS = 0x1F;
        /// <summary>
        /// 每股未分利润（元）
        /// </summary>
        public const int FINANCE_UNPAID_PROFIT = 0x20;
        /// <summary>
        /// 每股收益（元）
        /// </summary>
        public const int FINANCE_PER_UNPAID = 0x21;
        /// <summary>
        /// 每股净资产（元）
        /// </summary>
        public const int FINANCE_PER_INCOME = 0x22;
        /// <summary>
        /// ASS股的净资产（元）
        /// </summary>
        public const int FINANCE_PER_ASSETS = 0x23;
        /// <summary>
        /// ASS股调整后的净资产（元）
        /// </summary>
        public const int FINANCE_ADJUST_PER_ASSETS = 0x24;
        /// <summary>
        /// 股东权益对总资产比率
        /// </summary>
        public const int FINANCE_PARTNER_RIGHT_RATIO = 0x25;
        /// <summary>
        /// 净资产收益率
        /// </summary>
        public const int FINANCE_ASSETS_YIELD = 0x26;

        private float[] data = new float[39];
        public FinanceData(byte[] buffer, int offset = 0)
        {
            BufferUtilities.CheckBuffer(buffer, GetType(), offset, LENGTH);
            // The text fields are GBK with NULs and whitespace trimmed, so a zero-padded 6-byte
            // code comes back shorter, while offset still advances by 2, 2 and 6 bytes.
            Type = buffer.GetString(2, ref offset);
            Reserved = buffer.GetString(2, ref offset);
            Code = buffer.GetString(6, ref offset);
            // The 39 floats start at byte 10 of the record, in machine byte order.
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = buffer.GetSingle(ref offset);
            }
        }

        public string Type
        {
            get;
            protected set;
        }

        public string Reserved
        {
            get;
            protected set;
        }

        public string Code
        {
            get;
            protected set;
        }

        /// <summary>
        /// Returns the internal array, not a copy.
        /// </summary>
        public float[] getData()
        {
            return data;
        }

        public float getValue(int index)
        {
            // FINANCE_ASSETS_YIELD is 0x26, so the accepted range is 0 to 38, matching the array's
            // 39 slots.
            if (index < 0 || index > FinanceData.FINANCE_ASSETS_YIELD)
                throw new IndexOutOfRangeException("Index: " + index + ", Size: " + "38");
            return data[index];
        }
    }
}
