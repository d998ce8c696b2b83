/*
 * Writes DataTables into an in-memory .xls workbook and then saves it to a file, returning false
 * when the file cannot be written. Both public entry points build a workbook, pass each table
 * through WriteSheet and call Save once at the end, so nothing reaches the disk until every sheet
 * is built. WriteSheet gives the sheet a unique name, writes a header row of column names and then
 * one row per data row. SetCell picks each cell's form from the explicit column types, or else
 * from the column's .NET type.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace Tornenor.Base.Util
{
    /// <summary>
    /// 把 DataTable 导出为 Excel 2003(.xls): 每个表一个工作表, 先是列名行, 其后每行数据.
    /// 文件打不开(目录不存在, 文件被占用)时返回 false.
    /// </summary>
    public class NpoiHelper
    {
        public bool CreateExcel2003(string path, string sheetName, DataSet dataSet)
        {
            // Header at row 0, and every column's cell type is taken from its DataColumn type.
            return CreateExcel2003(path, sheetName, dataSet, 0, null);
        }

        public bool CreateExcel2003(string path, string sheetName, DataSet dataSet, int startRow)
        {
            return CreateExcel2003(path, sheetName, dataSet, startRow, null);
        }

        /// <summary>
        /// 第一个表写入名为 sheetName 的工作表, 其余表以表名为工作表名. 列名行在 startRow 行.
        /// columnTypes 依次给出各列的单元格类型, 未给出的列按 DataColumn 的类型决定.
        /// </summary>
        public bool CreateExcel2003(string path, string sheetName, DataSet dataSet, int startRow, NpoiDataType[] columnTypes)
        {
            var workbook = new HSSFWorkbook();
            for (int i = 0; i < dataSet.Tables.Count; i++)
            {
                var table = dataSet.Tables[i];
                // Only the first table takes sheetName; later tables use their TableName.
                // UniqueSheetName resolves clashes, for example a later table named the same as
                // sheetName.
                WriteSheet(workbook, i == 0 ? sheetName : table.TableName, table, startRow, columnTypes);
            }
            return Save(workbook, path);
        }

        /// <summary>
        /// 每个表写入一个以表名命名的工作表, 为 null 的表跳过.
        /// </summary>
        public bool ExportMoreSheet(DataTable[] tables, string path)
        {
            var workbook = new HSSFWorkbook();
            foreach (var table in tables)
            {
                // Null entries are skipped, so they add no sheet and leave no gap in the sheet
                // order.
                if (table != null)
                {
                    WriteSheet(workbook, table.TableName, table, 0, null);
                }
            }
            return Save(workbook, path);
        }

        private static void WriteSheet(HSSFWorkbook workbook, string name, DataTable table, int startRow, NpoiDataType[] columnTypes)
        {
            var sheet = workbook.CreateSheet(UniqueSheetName(workbook, name));
            // Rows above startRow stay empty: with startRow 2 the header is on zero-based row 2
            // and data starts on row 3.
            var header = sheet.CreateRow(startRow);
            for (int c = 0; c < table.Columns.Count; c++)
            {
                header.CreateCell(c).SetCellValue(table.Columns[c].ColumnName);
            }
            for (int r = 0; r < table.Rows.Count; r++)
            {
                var row = sheet.CreateRow(startRow + 1 + r);
                for (int c = 0; c < table.Columns.Count; c++)
                {
                    var value = table.Rows[r][c];
                    // Null and DBNull create no cell at all, so the cell stays truly blank rather
                    // than holding an empty string.
                    if (value == null || value == DBNull.Value)
                    {
                        continue;
                    }
                    // An explicit type applies only to column indexes inside columnTypes: with 2
                    // types and 4 columns, columns 2 and 3 fall back to TypeOf.
                    var type = columnTypes != null && c < columnTypes.Length ? columnTypes[c] : TypeOf(table.Columns[c].DataType);
                    SetCell(row.CreateCell(c), value, type);
                }
            }
        }

        private static void SetCell(ICell cell, object value, NpoiDataType type)
        {
            double number;
            switch (type)
            {
                case NpoiDataType.Numeric:
                    // The value is formatted invariantly and parsed back with NumberStyles.Any, so
                    // decimal, int and numeric strings become numbers. Text that does not parse
                    // falls through to a string cell.
                    if (double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out number))
                    {
                        cell.SetCellValue(number);
                        return;
                    }
                    break;
                case NpoiDataType.Bool:
                    // Bool and DateTime only take effect when the value really has that runtime
                    // type; anything else is written as text.
                    if (value is bool)
                    {
                        cell.SetCellValue((bool)value);
                        return;
                    }
                    break;
                case NpoiDataType.DateTime:
                    if (value is DateTime)
                    {
                        // Dates are stored as invariant text in yyyy-MM-dd HH:mm:ss form, not as
                        // numeric Excel dates.
                        cell.SetCellValue(((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
                        return;
                    }
                    break;
            }
            // Reached for the String type and for every typed case whose value did not match.
            cell.SetCellValue(Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        private static NpoiDataType TypeOf(Type type)
        {
            // Char, String and any other type code (Object, DBNull, Empty) map to String.
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return NpoiDataType.Numeric;
                case TypeCode.Boolean:
                    return NpoiDataType.Bool;
                case TypeCode.DateTime:
                    return NpoiDataType.DateTime;
                default:
                    return NpoiDataType.String;
            }
        }

        private static string UniqueSheetName(HSSFWorkbook workbook, string name)
        {
            // An empty name becomes "Sheet" plus the next sheet number, such as Sheet3 when two
            // sheets exist. CreateSafeSheetName then turns it into a valid Excel sheet name.
            var baseName = WorkbookUtil.CreateSafeSheetName(string.IsNullOrEmpty(name) ? "Sheet" + (workbook.NumberOfSheets + 1) : name);
            var result = baseName;
            // Tries suffixes (2), (3) and so on until the name is unused. The base is cut so that
            // name and suffix fit in 31 characters: a 31-character base with "(2)" keeps its first
            // 28 characters.
            for (int n = 2; workbook.GetSheetIndex(result) >= 0; n++)
            {
                var suffix = "(" + n + ")";
                result = baseName.Substring(0, Math.Min(baseName.Length, 31 - suffix.Length)) + suffix;
            }
            return result;
        }

        private static bool Save(HSSFWorkbook workbook, string path)
        {
            // Only IO and access errors become false; any other exception from opening or writing
            // propagates to the caller.
            try
            {
                // FileMode.Create overwrites an existing file of the same name.
                using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    workbook.Write(stream);
                }
                return true;
            }
            catch (IOException ex)
            {
                WfLogger.Warn(ex);
                return false;
            }
            catch (UnauthorizedAccessException ex)
            {
                WfLogger.Warn(ex);
                return false;
            }
        }
    }
}
