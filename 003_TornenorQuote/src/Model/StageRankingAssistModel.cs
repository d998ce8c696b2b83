namespace Tornenor.Quote.Model
{
    /// <summary>
    /// 区间排名辅助模型类，用于保存查询区间是日期和选择的排序方式的领时数据，主要用于查询出来数据可以排序
    /// </summary>
    public class StageRankingAssistModel
    {
        /// <summary>
        /// 开始日期
        /// </summary>
        public string StartDate;

        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndDate;

        /// <summary>
        /// 选择的排序方式
        /// </summary>
        public int SelSortIndex;

        /// <summary>
        /// 构造方法
        /// </summary>
        public StageRankingAssistModel()
        {
        }
    }
}
