/*
 * Turns the order gathered in dsSource into a spreadsheet built from a fixed template and opens
 * it. WriteExcelReport derives the order key from the first ABKOPF row; LocalFile names the file
 * after it and calls CreateFile, which opens the template, adds a sheet, runs FillInEXCEL to place
 * header, supplier and per-position values at fixed cells, then saves and closes. LocalFile then
 * moves the saved file to a production folder, replacing any older copy, and starts the
 * spreadsheet program on it. Each method catches and logs its own exceptions through Tracer, so a
 * failure inside FillInEXCEL still lets the workbook be saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExcelX.ExcelLib;
using INTEX.DataBase.Tools;
using INTEX.DataBase;
using System.Data.OracleClient;
using System.Data;
using ReflectionStudio.Core;
using ReflectionStudio.Core.Events;
using System.IO;
using System.Diagnostics;

namespace WPFExcelReport
{
    class RENRAREXReport : BaseReport
    {
        public OracleConnection OracleDB;
        public IntexReptServBLClient proxy;
        private Dictionary<string, object> dicParamater;
        public DataSet dsResult;
        private string ABPAUFKRS;
        private string ABPAUFLFD;
        private string ABPAUFPOS;
        private string WBBTP;
        public OracleCommand orlReadCommand = new OracleCommand();
        public DataSet setUI = new DataSet();
        private string DocType;
        private string strCompany;
        private string strExcelFile;
        private string CellName = "";
        private string CellValue = "";

        private string Today
        {
            get
            {
                DateTime ndate = System.DateTime.Now;
                // Current local date as the year followed by month and day, each padded to two
                // digits through Right over a "00" prefix.
                return ndate.Year.ToString() + Right("00" + ndate.Month.ToString(), 2) + Right("00" + ndate.Day.ToString(), 2);
            }
        }

        #region 构造函数
        public RENRAREXReport() { }
        public RENRAREXReport(Dictionary<string, object> dicParamater)
            : base(dicParamater)
        {
            // Throws KeyNotFoundException if DocType, Company or ExcelFile is missing from the
            // dictionary.
            DocType = dicParamater["DocType"].ToString().Trim();
            strCompany = dicParamater["Company"].ToString().Trim();
            strExcelFile = dicParamater["ExcelFile"].ToString().Trim();
        }
        #endregion

        public override void WriteExcelReport(string fileType)
        {
            try
            {
                // Replaces the ExcelFile value taken in the constructor with the fixed template
                // path.
                strExcelFile = "DALLANO\\DALLANOStandard.xls";
                DataRow dwABKOPF = dsSource.Tables["ABKOPF"].Rows[0];
                string temp_ABKAUFKRS = dwABKOPF["ABKAUFKRS"].ToString().Trim();
                string temp_ABKAUFLFD = dwABKOPF["ABKAUFLFD"].ToString().Trim();
                Int64 auflfd = 0;
                // The numeric conversion drops leading zeros for the workbook check, e.g. type
                // "AB" with number "000123" gives "AB123"; a non-numeric number throws and ends
                // the report.
                auflfd = Convert.ToInt64(temp_ABKAUFLFD);
                string orderno = temp_ABKAUFKRS.Trim() + auflfd.ToString();
                exAgent.CheckWorkBook(orderno);
                // The file name keeps the padded number, so the same order becomes "AB000123.xls".
                LocalFile(temp_ABKAUFKRS + temp_ABKAUFLFD);
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }

        /// <summary>
        /// Called from CreateFile after the new sheet is made and before saving; every row and
        /// column number is a fixed template position.
        /// </summary>
        private void FillInEXCEL()
        {
            try
            {
                string strAuftrag;
                DataRow dwABKOPF = null;
                int iRow = 1;
                int iCol = 1;

                //单号
                iRow = 3;
                iCol = 5;
                dwABKOPF = dsSource.Tables["ABKOPF"].Rows[0];
                strAuftrag = dwABKOPF["ABKAUFKRS"].ToString() + "-" + dwABKOPF["ABKAUFLFD"].ToString();
                exAgent.SetCellValue(iRow, iCol, strAuftrag, false);

                //日期
                iRow = 3;
                iCol = 31;
                exAgent.SetCellValue(iRow, iCol, Today, false);

                // Only the first supplier row is printed, even when several were loaded for
                // different processing steps.
                if (dsSource.Tables.Contains("LIEFDAT"))
                {
                    if (dsSource.Tables["LIEFDAT"].Rows.Count > 0)
                    {
                        dwABKOPF = dsSource.Tables["LIEFDAT"].Rows[0];
                        strAuftrag = dwABKOPF["LSNAME1"].ToString().Trim() + dwABKOPF["LSNAME2"].ToString();
                        strAuftrag = GetGB2312Value(strAuftrag);

                        iRow = 4;
                        iCol = 5;
                        exAgent.SetCellValue(iRow, iCol, strAuftrag, false);

                        strAuftrag = dwABKOPF["LSSTRASSE1"].ToString();
                        strAuftrag = GetGB2312Value(strAuftrag);
                        iRow = 5;
                        iCol = 5;
                        exAgent.SetCellValue(iRow, iCol, strAuftrag, false);
                    }
                }

                // Starts at -1 so the first position gets index 0; each position takes two rows
                // from row 12, code above and description below, so the third position (iloop 2)
                // writes rows 16 and 17.
                int iloop = -1;
                foreach (DataRow dwABPOS in dsSource.Tables["ABPOS"].Rows)
                {
                    iloop += 1;
                    string art = dwABPOS["ABPART"].ToString();
                    string var = dwABPOS["ABPVAR"].ToString();

                    //交货日期
                    strAuftrag = dwABPOS["ABPLIEFDAT"].ToString();
                    // Delivery date and storage note go to single fixed cells, so with several
                    // positions the last one written stays.
                    iRow = 4;
                    iCol = 24;
                    exAgent.SetCellValue(iRow, iCol, strAuftrag, false);

                    //仓储说明
                    strAuftrag = dwABPOS["ABPFILLER1"].ToString();
                    iRow = 8;
                    iCol = 5;
                    exAgent.SetCellValue(iRow, iCol, strAuftrag, false);

                    // Matches the two-character variant that RENRAREXData used when loading
                    // WASTAMM and WAFARBEN.
                    var = Left(var, 2);
                    string color = dwABPOS["ABPFARBE"].ToString();
                    string finish = dwABPOS["ABPBESCHICH"].ToString();
                    string design = dwABPOS["ABPDESS"].ToString();
                    string colorway = dwABPOS["ABPCOLORIT"].ToString();

                    //抬头
                    foreach (DataRow dwWASTAMM in dsSource.Tables["WASTAMM"].AsEnumerable()
                        .Where(rows => rows["WAART"].ToString() == art
                        & rows["WAVAR"].ToString() == var)
                        )
                    {
                        //第一页
                        //绩单号
                        iRow = 6;
                        iCol = 5;
                        exAgent.SetCellValue(iRow, iCol, art, false);
                        //货号
                        iRow = 6;
                        iCol = 16;
                        exAgent.SetCellValue(iRow, iCol, var, false);
                        //物料描述
                        strAuftrag = Math.Round(Convert.ToDouble(dwWASTAMM["WAFBRTL"].ToString()) * 0.1, 3).ToString() + "cm*" + dwWASTAMM["WAFGRQM"].ToString() + "g/m2";
                        // The text just built scales WAFBRTL by 0.1, e.g. WAFBRTL 1500 and WAFGRQM
                        // 120 give "150cm*120g/m2".
                        iRow = 6;
                        iCol = 24;
                        exAgent.SetCellValue(iRow, iCol, strAuftrag, false);
                    }
                    foreach (DataRow dwWAFARBEN in dsSource.Tables["WAFARBEN"].AsEnumerable()
                        .Where(rows => rows["WAFART"].ToString() == art
                        & rows["WAFVAR"].ToString() == var
                        & (rows["WAFZUART"].ToString() == "F" || rows["WAFZUART"].ToString() == "C")
                        & rows["WAFZUSATZ"].ToString() == color)
                        )
                    {
                        // Colour rows of type F or C whose WAFZUSATZ equals ABPFARBE fill column 3
                        // of the position's two rows, with WAFMUDESS beside the code in column 9.
                        exAgent.SetCellValue(12 + iloop * 2, 3, color, false);

                        strAuftrag = dwWAFARBEN["WAFBEZ"].ToString();
                        strAuftrag = GetGB2312Value(strAuftrag);
                        exAgent.SetCellValue(12 + iloop * 2 + 1, 3, strAuftrag, false);

                        strAuftrag = dwWAFARBEN["WAFMUDESS"].ToString();
                        exAgent.SetCellValue(12 + iloop * 2, 9, strAuftrag, false);
                    }

                    foreach (DataRow dwWAFARBEN in dsSource.Tables["WAFARBEN"].AsEnumerable()
                        .Where(rows => rows["WAFART"].ToString() == art
                        & rows["WAFVAR"].ToString() == var
                        & rows["WAFZUART"].ToString() == "D"
                        & rows["WAFZUSATZ"].ToString() == design
                        & rows["WAFCOLORIT"].ToString() == colorway)
                        )
                    {
                        // Design rows of type D must match both design and colourway and fill
                        // column 13.
                        exAgent.SetCellValue(12 + iloop * 2, 13, design + "/" + colorway, false);

                        strAuftrag = dwWAFARBEN["WAFBEZ"].ToString();
                        strAuftrag = GetGB2312Value(strAuftrag);
                        exAgent.SetCellValue(12 + iloop * 2 + 1, 13, strAuftrag, false);

                        strAuftrag = dwWAFARBEN["WAFMUDESS"].ToString();
                    }

                    foreach (DataRow dwWAFARBEN in dsSource.Tables["WAFARBEN"].AsEnumerable()
                        .Where(rows => rows["WAFART"].ToString() == art
                        & rows["WAFVAR"].ToString() == var
                        & rows["WAFZUART"].ToString() == "B"
                        & rows["WAFZUSATZ"].ToString() == finish)
                        )
                    {
                        // Finish rows of type B matched on ABPBESCHICH fill column 20.
                        exAgent.SetCellValue(12 + iloop * 2, 20, finish, false);

                        strAuftrag = dwWAFARBEN["WAFBEZ"].ToString();
                        strAuftrag = GetGB2312Value(strAuftrag);
                        exAgent.SetCellValue(12 + iloop * 2 + 1, 20, strAuftrag, false);
                    }

                    //克重
                    strAuftrag = dwABPOS["ABPSOLLMENGE6"].ToString();
                    strAuftrag = Math.Round(Convert.ToDouble(strAuftrag) * 0.01, 3).ToString() + "kg";
                    exAgent.SetCellValue(12 + iloop * 2, 27, strAuftrag, false);
                    //PC
                    foreach (DataRow dwABPR in dsSource.Tables["ABPR"].AsEnumerable()
                        .Where(rows => rows["ARAUFKRS"].ToString() == dwABPOS["ABPAUFKRS"].ToString()
                            & rows["ARAUFLFD"].ToString() == dwABPOS["ABPAUFLFD"].ToString()
                            & rows["ARAUFPOS"].ToString() == dwABPOS["ABPAUFPOS"].ToString()
                            )
                        )
                    {
                        // Price rows match on order type, number and position; ARWERT is scaled by
                        // 0.001, so 12500 prints as 12.5 in column 32.
                        strAuftrag = dwABPR["ARWERT"].ToString();
                        strAuftrag = Math.Round(Convert.ToDouble(strAuftrag) * 0.001, 3).ToString();
                        exAgent.SetCellValue(12 + iloop * 2, 32, strAuftrag, false);
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }

        private void HideNullRows(int pages)
        {
            try
            {
                // With pages = 1 the first argument is 25 * 2 + 1 = 51.
                exAgent.HideRows(25 * (pages + 1) + 1, 1, 500, 999);
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }

        /// <summary>
        /// Ensures a Report\Sales folder exists under the application path and a sub folder exists
        /// under root.
        /// </summary>
        private void CheckDirectory(string root, string sub, string year, string month, string day)
        {
            try
            {
                string WorkPath = root;

                WorkPath = Path.Combine(PathHelper.ApplicationPath, @"Report");
                if (Directory.Exists(WorkPath) == false) Directory.CreateDirectory(WorkPath);

                WorkPath = Path.Combine(WorkPath, "Sales");
                if (Directory.Exists(WorkPath) == false) Directory.CreateDirectory(WorkPath);

                WorkPath = root;
                WorkPath = Path.Combine(WorkPath, sub);
                if (Directory.Exists(WorkPath) == false) Directory.CreateDirectory(WorkPath);
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }

        /// <summary>
        /// Returns exAgent.FileName as read right after the sheet is created, so it stays empty
        /// only when an exception comes before that point.
        /// </summary>
        private string CreateFile(string orderno)
        {
            string strResult = "";
            string sheetType = "AB05DOC";
            string strOldFileName = Path.Combine(PathHelper.ApplicationPath, @"Report\DALLANO\DALLANOStandard.xls");
            try
            {
                string strCompany = "";

                exAgent.Open(strOldFileName);
                exAgent.Company = this.strCompany;
                exAgent.strExcelFile = this.strExcelFile;

                string sheetNo = orderno;
                exAgent.CreateNewSheet(sheetNo, sheetType, orderno.Replace(".xls", ""), strCompany, "");

                strResult = exAgent.FileName;
                FillInEXCEL();
                // FillInEXCEL catches its own errors, so the workbook is saved and closed even
                // when filling stops part-way.
                exAgent.Save("");
                exAgent.Close();
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
            return strResult;
        }

        private void LocalFile(string ordernumer)
        {
            string filename = ordernumer + ".xls";
            string filenameW = @"C:\Windows\Temp\" + filename;
            string strfilename = "";
            try
            {
                strfilename = CreateFile(filename);
                filenameW = @"C:\IntexReport\Production\" + filename;
                // An older report for the same order is deleted first because File.Move throws
                // when the target already exists.
                if (File.Exists(filenameW))
                {
                    File.Delete(filenameW);
                }
                File.Move(strfilename, filenameW);
                // The path is wrapped in quotes so a path containing spaces reaches the program as
                // one argument.
                Process.Start("EXCEL.EXE", "\"" + filenameW + "\"");
            }
            catch (Exception extemp)
            {
                Tracer.Error(extemp.StackTrace, extemp);
            }
            finally
            {
                // Removes the saved file from its first location when the move did not happen;
                // after a successful move nothing remains there, and an empty name is never found.
                if (File.Exists(strfilename))
                {
                    File.Delete(strfilename);
                }
            }
        }
    }
}
