namespace Tornenor.Base.Util
{
    /// <summary>
    /// 导出 Excel 时单元格的类型.
    /// </summary>
    public enum NpoiDataType
    {
        String,
        Numeric,
        DateTime,
        Bool
    }
}
