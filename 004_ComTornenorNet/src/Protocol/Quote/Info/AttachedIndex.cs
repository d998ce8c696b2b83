/*
 * A plain holder that pairs an attachment's numeric Id with its Name.
 */
namespace Com.Tornenor.Net.Protocol.Quote.Info
{
    /// <summary>
    /// 资讯附件: 编号和名称.
    /// </summary>
    public class AttachedIndex
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
