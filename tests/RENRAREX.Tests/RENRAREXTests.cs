/*
 * Every test starts from a fresh temporary SQLite file, built from INTEX.sql and filled with one
 * order, and Dispose deletes it; xUnit makes a new instance for each test. Query mirrors the query
 * button by padding the order key, calling RENRAREXData.BuildData and merging the result into
 * SETINTEXDB; Print mirrors the print button by handing that data to RENRAREXReport. The tests
 * then check the merged rows and the cells of the written workbook. Chinese text is stored through
 * Intex in the one-byte-per-character form that BaseFunction.GetGB2312Value reads back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.IO;
using System.Linq;
using System.Text;
using ExcelX.ExcelLib;
using INTEX.DataBase;
using Mono.Data.Sqlite;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using WPFExcelReport;
using Xunit;

namespace RENRAREX.Tests
{
    /// <summary>
    /// The query (查询) and print (打印) jobs, joined as RENRAREX joins them, on an INTEX data file made from
    /// the stand-in's schema with one order AB-001234 of two positions.
    /// </summary>
    public class RENRAREXTests : IDisposable
    {
        /// <summary>
        /// GetTempFileName creates an empty file, which SQLite opens as an empty database.
        /// </summary>
        private readonly string dataFile = Path.GetTempFileName();
        private readonly Dictionary<string, object> dicParamater = new Dictionary<string, object>();

        public RENRAREXTests()
        {
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + dataFile))
            {
                connection.Open();
                // INTEX.sql must sit beside the test assembly, and the whole script runs as one
                // command.
                Execute(connection, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "INTEX.sql")));
                Insert(connection, "ABKOPF", "00", "AB", "001234");
                // Values go in by column position, so they must follow INTEX.sql's column order;
                // the print test expects ABPSOLLMENGE6 12500 to appear as 125kg.
                Insert(connection, "ABPOS", "00", "AB", "001234", "001", "ART001", "01A", "RED01", "FIN01", "D100", "C1", "20261220", "12500", "");
                Insert(connection, "ABPOS", "00", "AB", "001234", "002", "ART002", "02B", "BLU02", "FIN02", "D200", "C2", "20261228", "8000", "");
                Insert(connection, "ABPR", "00", "AB", "001234", "001", "45600");
                Insert(connection, "ABPR", "00", "AB", "001234", "002", "32100");
                Insert(connection, "WASTAMM", "00", "ART001", "01", "1500", "180");
                Insert(connection, "WASTAMM", "00", "ART002", "02", "1450", "200");
                // Each position has three WAFARBEN rows whose WAFZUSATZ matches its colour, design
                // or finish code, and the print test expects their names in the row below the
                // position.
                Insert(connection, "WAFARBEN", "00", "ART001", "01", "F", "RED01", "", Intex("大红"), "M1");
                Insert(connection, "WAFARBEN", "00", "ART001", "01", "D", "D100", "C1", Intex("条纹"), "");
                Insert(connection, "WAFARBEN", "00", "ART001", "01", "B", "FIN01", "", Intex("防水"), "");
                Insert(connection, "WAFARBEN", "00", "ART002", "02", "C", "BLU02", "", Intex("藏青"), "M2");
                Insert(connection, "WAFARBEN", "00", "ART002", "02", "D", "D200", "C2", Intex("格子"), "");
                Insert(connection, "WAFARBEN", "00", "ART002", "02", "B", "FIN02", "", Intex("柔软"), "");
                Insert(connection, "ABAUFM", "00", "AB", "001234", "001");
                Insert(connection, "ABFOLGE", "00", "AB", "001234", "001", "S1");
                // Position 001 has a blank and a repeated supplier, and the query test expects S1
                // and S2 once each in LIEFDAT.
                Insert(connection, "ABFOLGE", "00", "AB", "001234", "001", "");
                Insert(connection, "ABFOLGE", "00", "AB", "001234", "001", "S1");
                Insert(connection, "ABFOLGE", "00", "AB", "001234", "002", "S2");
                Insert(connection, "LIEFDAT", "00", "S1", Intex("达利"), Intex("印染厂"), Intex("杭州路1号"));
                Insert(connection, "LIEFDAT", "00", "S2", Intex("新华"), Intex("织造厂"), Intex("上海路2号"));
                // The order key is padded to eleven characters, and the lines go in out of order
                // so that ORDER BY TXTIPOS has to give "请按时" before "交货".
                Insert(connection, "TXTIND", "AB3", "AB001234   ", "2", Intex("交货"));
                Insert(connection, "TXTIND", "AB3", "AB001234   ", "1", Intex("请按时"));
                Insert(connection, "TXTIND", "ABP", "AB001234001", "1", Intex("放仓库A"));
            }
            dicParamater["OracleDB"] = new OracleConnection();
            dicParamater["proxy"] = new IntexReptServBLClient(dataFile);
            dicParamater["dsParamaters"] = new DataSet();
            dicParamater["DocType"] = "RENRAREX";
            dicParamater["Company"] = "DALLANO";
            dicParamater["ExcelFile"] = "DALLANO\\DALLANOStandard.xls";
        }

        public void Dispose()
        {
            // Only the data file is removed here; the tests delete the report files themselves.
            File.Delete(dataFile);
        }

        [Fact]
        public void QueryLoadsTheOrderWithWhatHangsOnItsPositions()
        {
            SETINTEXDB SetData = Query("AB", "1234");

            Assert.Equal(new[] { "001", "002" }, Column(SetData.ABPOS, "ABPAUFPOS"));
            // Position 001 gets the order text plus its own ABP line, while 002 has no ABP line
            // and gets the order text alone.
            Assert.Equal(new[] { "请按时交货放仓库A", "请按时交货" }, Column(SetData.ABPOS, "ABPFILLER1"));
            Assert.Equal(new[] { "S1", "S2" }, Column(SetData.LIEFDAT, "LSLIEFNR"));
            Assert.Equal(new[] { "01", "02" }, Column(SetData.WASTAMM, "WAVAR"));
        }

        [Fact]
        public void QueryOfAnOrderThatIsNotThereFindsNoPositions()
        {
            // "999" pads to "000999", which matches no order, so both tables stay empty.
            SETINTEXDB SetData = Query("AB", "999");

            Assert.Empty(SetData.ABKOPF.Rows);
            Assert.Empty(SetData.ABPOS.Rows);
        }

        [Fact]
        public void PrintWritesTheOrderIntoTheTemplate()
        {
            string report = @"C:\IntexReport\Production\AB001234.xls";
            Print(Query("AB", "1234"));

            HSSFWorkbook workbook;
            using (FileStream stream = File.OpenRead(report))
            {
                workbook = new HSSFWorkbook(stream);
            }
            File.Delete(report);
            // Only one sheet is left, so the template sheet was removed, and the sheet is named
            // after the report file.
            Assert.Equal(1, workbook.NumberOfSheets);
            ISheet sheet = workbook.GetSheet("AB001234.xls");
            Func<int, int, string> cell = (row, col) => sheet.GetRow(row - 1).GetCell(col - 1).StringCellValue;
            Assert.Equal("单号", cell(3, 4));
            Assert.Equal("AB-001234", cell(3, 5));
            Assert.Equal(DateTime.Now.ToString("yyyyMMdd"), cell(3, 31));
            Assert.Equal("达利印染厂", cell(4, 5));
            Assert.Equal("杭州路1号", cell(5, 5));
            // The test expects the later of the two positions' ABPLIEFDAT values.
            Assert.Equal("20261228", cell(4, 24));
            Assert.Equal("请按时交货", cell(8, 5));
            // Row 6 holds ART002, the last position: WASTAMM's 1450 and 200 are expected as
            // "145cm*200g/m2".
            Assert.Equal(new[] { "ART002", "02", "145cm*200g/m2" }, new[] { cell(6, 5), cell(6, 16), cell(6, 24) });
            // Each position takes two rows from row 12 on, codes above and names below; ABPR's
            // 45600 is expected as "45.6".
            Assert.Equal(new[] { "RED01", "M1", "D100/C1", "FIN01", "125kg", "45.6" },
                new[] { cell(12, 3), cell(12, 9), cell(12, 13), cell(12, 20), cell(12, 27), cell(12, 32) });
            Assert.Equal(new[] { "大红", "条纹", "防水" }, new[] { cell(13, 3), cell(13, 13), cell(13, 20) });
            Assert.Equal(new[] { "BLU02", "M2", "D200/C2", "FIN02", "80kg", "32.1" },
                new[] { cell(14, 3), cell(14, 9), cell(14, 13), cell(14, 20), cell(14, 27), cell(14, 32) });
            Assert.Equal(new[] { "藏青", "格子", "柔软" }, new[] { cell(15, 3), cell(15, 13), cell(15, 20) });
        }

        [Fact]
        public void PrintThroughTheAgentTheReportMakesWritesTheFile()
        {
            string report = @"C:\IntexReport\Production\AB001234.xls";
            // With no agent assigned, the report writes through the agent from BaseFunction's
            // field initializer.
            RENRAREXReport m_rpt = new RENRAREXReport(dicParamater);
            m_rpt.dsSource = Query("AB", "1234");
            m_rpt.WriteExcelReport("EXCEL");

            Assert.True(File.Exists(report));
            File.Delete(report);
        }

        [Fact]
        public void PrintWithNoOrderQueriedWritesNoFile()
        {
            // The .xls files in the current and temp folders are listed before and after; equal
            // lists mean no file was written.
            string[] before = Reports();
            Print(new SETINTEXDB());

            Assert.Equal(before, Reports());
        }

        // btnQuery_Click, with the data object that SetUp makes
        private SETINTEXDB Query(string krs, string lfd)
        {
            RENRAREXData m_Data = new RENRAREXData((OracleConnection)dicParamater["OracleDB"], (IntexReptServBLClient)dicParamater["proxy"], "        ");
            SETINTEXDB SetData = new SETINTEXDB();
            DataRow dwQuery = SetData.ABKOPF.NewRow();
            dwQuery["ABKMANDANT"] = "00";
            // Right keeps the last characters after padding: "  AB" gives "AB", and "0000001234"
            // gives "001234".
            dwQuery["ABKAUFKRS"] = m_Data.Right("  " + krs, 2);
            dwQuery["ABKAUFLFD"] = m_Data.Right("000000" + lfd, 6);
            DataSet dsResult = m_Data.BuildData(dwQuery);
            SetData.Clear();
            // Clear empties the tables first, and Ignore drops result columns that SETINTEXDB does
            // not define.
            SetData.Merge(dsResult, false, MissingSchemaAction.Ignore);
            return SetData;
        }

        // btnPrint_Click
        private void Print(SETINTEXDB SetData)
        {
            RENRAREXData m_DataX = new RENRAREXData(dicParamater);
            if (m_DataX.exAgent._app == null)
            {
                m_DataX.exAgent = new ExcelAgent(dicParamater);
            }
            RENRAREXReport m_rpt = new RENRAREXReport(dicParamater);
            m_rpt.dsSource = SetData;
            // The report writes through the data object's agent, so both see the same workbooks in
            // _app.
            m_rpt.exAgent = m_DataX.exAgent;
            m_rpt.WriteExcelReport("EXCEL");
        }

        private static string[] Reports()
        {
            return Directory.GetFiles(".", "*.xls").Concat(Directory.GetFiles(Path.GetTempPath(), "*.xls")).ToArray();
        }

        private static string[] Column(DataTable table, string column)
        {
            return table.Rows.Cast<DataRow>().Select(row => row[column].ToString()).ToArray();
        }

        // INTEX keeps Chinese text as GB2312 bytes, one character a byte
        private static string Intex(string text)
        {
            // Each GB2312 byte becomes one Latin-1 character, so the two Chinese characters of
            // "大红" are stored as four characters.
            return Encoding.GetEncoding("ISO-8859-1").GetString(Encoding.GetEncoding("GB2312").GetBytes(text));
        }

        private static void Insert(SqliteConnection connection, string table, params string[] values)
        {
            // One placeholder is made per value (:p0, :p1, …), filled by position into the table's
            // columns.
            Execute(connection, "INSERT INTO " + table + " VALUES (" + string.Join(", ", values.Select((v, i) => ":p" + i)) + ")", values);
        }

        private static void Execute(SqliteConnection connection, string sql, params string[] values)
        {
            using (SqliteCommand command = new SqliteCommand(sql, connection))
            {
                for (int i = 0; i < values.Length; i++)
                {
                    command.Parameters.AddWithValue(":p" + i, values[i]);
                }
                command.ExecuteNonQuery();
            }
        }
    }
}
