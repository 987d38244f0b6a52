/*
 * Fills a report from a template .xls with NPOI: Open loads the template, CreateNewSheet turns one
 * named template sheet into the report sheet and registers the workbook in _app under a
 * temp-folder path, SetCellValue and HideRows work on that sheet, Save writes it to that path and
 * Close drops it. The calls must come in that order, since the later ones use the workbook, sheet
 * and FileName that the earlier ones set. Rows and columns are 1-based as in Excel and are turned
 * into NPOI's 0-based indexes.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace ExcelX.ExcelLib
{
    /// <summary>
    /// Writes the reports into .xls workbooks with NPOI, where Excel is not to be had.
    /// </summary>
    public class ExcelAgent
    {
        /// <summary>
        /// The workbooks that the agent holds by file name, where Excel's application stood.
        /// </summary>
        public Dictionary<string, HSSFWorkbook> _app = new Dictionary<string, HSSFWorkbook>();
        public string Company;
        public string strExcelFile;
        public string FileName;
        private HSSFWorkbook workbook;
        private ISheet sheet;

        public ExcelAgent()
        {
        }

        public ExcelAgent(Dictionary<string, object> dicParamater)
        {
        }

        public void CheckWorkBook(string orderno)
        {
            // ToList copies the matching keys first, because removing from a Dictionary while
            // enumerating its Keys throws; for example, orderno "001234" matches a key ending in
            // "AB001234.xls".
            foreach (string name in _app.Keys.Where(name => Path.GetFileName(name).Contains(orderno)).ToList())
            {
                _app.Remove(name);
            }
        }

        public void Open(string fileName)
        {
            // Turning backslashes into the platform's separator lets a Windows-style relative path
            // also open on Unix.
            using (FileStream stream = File.OpenRead(fileName.Replace('\\', Path.DirectorySeparatorChar)))
            {
                workbook = new HSSFWorkbook(stream);
            }
        }

        public void CreateNewSheet(string sheetNo, string sheetType, string fileName, string company, string x)
        {
            int template = workbook.GetSheetIndex(sheetType);
            // CloneSheet appends a copy that keeps the template's cells and layout, and removing
            // the template then leaves only the copy.
            sheet = workbook.CloneSheet(template);
            workbook.RemoveSheetAt(template);
            // The copy's index is looked up again because removing the template shifts every later
            // sheet down by one.
            workbook.SetSheetName(workbook.GetSheetIndex(sheet), sheetNo);
            FileName = Path.Combine(Path.GetTempPath(), fileName + ".xls");
            _app[FileName] = workbook;
        }

        public void SetCellValue(int row, int col, string value, bool x)
        {
            // Existing rows and cells are reused so the template's formatting stays; row 3, col 5
            // becomes NPOI row 2, cell 4.
            IRow cells = sheet.GetRow(row - 1) ?? sheet.CreateRow(row - 1);
            (cells.GetCell(col - 1) ?? cells.CreateCell(col - 1)).SetCellValue(value);
        }

        public void HideRows(int fromRow, int fromCol, int toRow, int toCol)
        {
            // Both ends are inclusive, and a row is hidden by giving it zero height.
            for (int row = fromRow; row <= toRow; row++)
            {
                (sheet.GetRow(row - 1) ?? sheet.CreateRow(row - 1)).ZeroHeight = true;
            }
        }

        public void Save(string fileName)
        {
            // The file goes to the path that CreateNewSheet chose, so CreateNewSheet must have run
            // first.
            using (FileStream stream = File.Create(FileName))
            {
                workbook.Write(stream);
            }
        }

        public void Close()
        {
            // Only the registration and the workbook reference go; the saved file stays on disk.
            _app.Remove(FileName);
            workbook = null;
        }
    }
}
