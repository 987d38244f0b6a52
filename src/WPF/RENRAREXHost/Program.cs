/*
 * Starts the report host: takes the INTEX data file from the first argument, fills the parameter
 * dictionary with an unopened Oracle connection and a client that reads that file, then shows the
 * document in a WPF window.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.Windows;
using INTEX.DataBase;

namespace WPFExcelReport
{
    /// <summary>
    /// The host's part: builds the parameters that RENRAREX reads, creates it, calls SetUp and shows it.
    /// RENRAREXHost.exe INTEX-data-file
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// WPF needs its UI thread to be single-threaded apartment.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            Dictionary<string, object> dicParamater = new Dictionary<string, object>();
            dicParamater["OracleDB"] = new OracleConnection();
            // With no argument, args[0] throws IndexOutOfRangeException before any window opens.
            dicParamater["proxy"] = new IntexReptServBLClient(args[0]);
            dicParamater["dsParamaters"] = new DataSet();
            dicParamater["DocType"] = "RENRAREX";
            dicParamater["Company"] = "DALLANO";
            dicParamater["ExcelFile"] = "DALLANO\\DALLANOStandard.xls";

            RENRAREX document = new RENRAREX();
            document.SetUp(dicParamater);
            // Run blocks until the window closes.
            new Application().Run(new Window { Title = document.Name, Content = document });
        }
    }
}
