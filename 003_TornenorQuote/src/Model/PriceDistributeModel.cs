using GalaSoft.MvvmLight;

namespace Tornenor.Quote.Model
{
    /// <summary>
    /// 分价表数据模型
    /// </summary>
    public class PriceDistributeModel:ViewModelBase
    {
        /// <summary>
        /// 价格
        /// </summary>
        public double Price { get; set; }

        /// <summary>
        /// 昨收价格
        /// </summary>
        public double PrePrice { get; set; }

        /// <summary>
        /// 内盘量（手）
        /// </summary>
        public long InSide { get; set; }

        /// <summary>
        /// 外盘量（手）
        /// </summary>
        public long OutSide { get; set; }

        /// <summary>
        /// 内盘笔数
        /// </summary>
        public long InPenNumber { get; set; }

        /// <summary>
        /// 外盘笔数
        /// </summary>
        public long OutPenNumber { get; set; }

        /// <summary>
        /// 构造方法
        /// </summary>
        public PriceDistributeModel()
        {
            // Counts start at zero so AddIn and AddOut can accumulate trades at this price across
            // repeated calls.
            InSide = 0;
            OutSide = 0;
            InPenNumber = 0;
            OutPenNumber = 0;
        }

        /// <summary>
        /// Accumulates rather than replaces; calling twice with the same data doubles the totals.
        /// Properties raise no change notification, so a bound view sees no update.
        /// </summary>
        public void AddIn(long inSide, long inPen)
        {
            InSide += inSide;
            InPenNumber += inPen;
        }

        public void AddOut(long outSide, long outPen)
        {
            // Outer-side counterpart of AddIn with the same accumulate-only rule; long sums
            // overflow silently in an unchecked context.
            OutSide += outSide;
            OutPenNumber += outPen;
        }
    }
}
