/*
 * Exports small DataTables through NpoiHelper to .xls files in the temp folder, then reads them
 * back with HSSFWorkbook. The checks cover sheet names, header position, cell types and empty
 * cells. OrderTable supplies a text column and a double column whose second row is DBNull, and
 * each case deletes its file once the workbook is read.
 */
using System;
using System.Data;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Tornenor.Base.Util;
using Xunit;

namespace WelreTro.Tests.Base
{
    public class NpoiHelperTests
    {
        private static DataTable OrderTable(string name)
        {
            var table = new DataTable(name);
            table.Columns.Add("代码");
            table.Columns.Add("价格", typeof(double));
            table.Rows.Add("600000", 10.5);
            table.Rows.Add("600001", DBNull.Value);
            return table;
        }

        private static HSSFWorkbook Read(string path)
        {
            // The stream closes here, before the caller deletes the file; the workbook stays
            // usable because its constructor has already read the file.
            using (var stream = File.OpenRead(path))
            {
                return new HSSFWorkbook(stream);
            }
        }

        [Fact]
        public void ExportWritesHeaderAtStartRowAndTypedCells()
        {
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xls");
            var dataSet = new DataSet();
            dataSet.Tables.Add(OrderTable("t"));

            // Start row 2 puts the header on row 2 and the first data row on row 3.
            Assert.True(new NpoiHelper().CreateExcel2003(path, "委托查询", dataSet, 2));

            var sheet = Read(path).GetSheet("委托查询");
            File.Delete(path);
            Assert.Equal("价格", sheet.GetRow(2).GetCell(1).StringCellValue);
            Assert.Equal("600000", sheet.GetRow(3).GetCell(0).StringCellValue);
            Assert.Equal(CellType.Numeric, sheet.GetRow(3).GetCell(1).CellType);
            Assert.Equal(10.5, sheet.GetRow(3).GetCell(1).NumericCellValue);
            // The DBNull price leaves no cell at all rather than a blank one.
            Assert.Null(sheet.GetRow(4).GetCell(1));
        }

        [Fact]
        public void ExportMoreSheetWritesOneSheetPerTableAndSkipsNull()
        {
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xls");

            Assert.True(new NpoiHelper().ExportMoreSheet(new[] { OrderTable("资金查询"), null, OrderTable("持仓查询") }, path));

            var workbook = Read(path);
            File.Delete(path);
            Assert.Equal(2, workbook.NumberOfSheets);
            Assert.Equal("资金查询", workbook.GetSheetName(0));
            // With no start row given, the header sits on row 0, so the second data row, 600001,
            // lands on row 2. The null table adds no sheet.
            Assert.Equal("600001", workbook.GetSheet("持仓查询").GetRow(2).GetCell(0).StringCellValue);
        }

        [Fact]
        public void ExportToMissingFolderAnswersFalse()
        {
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "out.xls");
            var dataSet = new DataSet();
            dataSet.Tables.Add(OrderTable("t"));

            // A folder that doesn't exist makes the export answer false instead of throwing.
            Assert.False(new NpoiHelper().CreateExcel2003(path, "s", dataSet));
        }
    }
}
