/*
 * Gathers one order and its dependent records into a single DataSet by chaining INTEXDBC queries:
 * header rows from ABKOPF, then each header's positions, then for every position its prices,
 * article and colour data, processing steps, suppliers and free texts. Each query result is merged
 * into dsTemp, so its tables grow as the loops run and the returned set holds every table reached.
 * BuildData relies on INTEXDBC, which only the constructor taking a connection and proxy creates.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.OracleClient;
using INTEX.DataBase.Tools;
using INTEX.DataBase;
using ReflectionStudio.Core.Events;

namespace WPFExcelReport
{
    public class RENRAREXData : BaseFunction
    {
        #region 数据声明

        private INTEXDBC INTEXDBC;
        /// <summary>
        /// Used only as a template: its tables supply NewRow rows with the right columns for query
        /// filters, and no rows are ever added to it.
        /// </summary>
        private SETINTEXDB INTEXDB = new SETINTEXDB();
        #endregion

        public RENRAREXData()
            : base()
        {
        }
        public RENRAREXData(OracleConnection _OracleDB, IntexReptServBLClient _proxy, string userID = "        ")
            : base(_OracleDB, _proxy, userID)
        {
            INTEXDBC = new INTEXDBC(_OracleDB, _proxy);
        }
        public RENRAREXData(Dictionary<string, object> DicGlobalPara)
            : base(DicGlobalPara)
        {

        }
        /// <summary>
        /// dwInput supplies ABKMANDANT, ABKAUFKRS and ABKAUFLFD. Any exception ends the gathering
        /// and is logged, and whatever was merged before it is still returned.
        /// </summary>
        public DataSet BuildData(DataRow dwInput)
        {
            DataSet dsResult = new DataSet();
            DataSet dsTemp = new DataSet();

            try
            {
                dsResult = INTEXDBC.QueryABKOPF(dwInput, 1);
                dsTemp.Merge(dsResult);

                DataRow dwQuery = null;

                // If the header query yields no ABKOPF table, the name lookup gives null and the
                // loop throws into the catch.
                foreach (DataRow dwABKOPF in dsTemp.Tables["ABKOPF"].Rows)
                {
                    dwQuery = INTEXDB.ABPOS.NewRow();
                    dwQuery["ABPMANDANT"] = dwABKOPF["ABKMANDANT"];
                    dwQuery["ABPAUFKRS"] = dwABKOPF["ABKAUFKRS"];
                    dwQuery["ABPAUFLFD"] = dwABKOPF["ABKAUFLFD"];
                    dsResult = INTEXDBC.QueryABPOS(dwQuery, 2);
                    dsTemp.Merge(dsResult);
                }

                // Rows from every header share this one ABPOS table, so positions of all matched
                // orders are processed here.
                foreach (DataRow dwABP in dsTemp.Tables["ABPOS"].Rows)
                {
                    //参考单价
                    dwQuery = INTEXDB.ABPR.NewRow();
                    dwQuery["ARMANDANT"] = dwABP["ABPMANDANT"];
                    dwQuery["ARAUFKRS"] = dwABP["ABPAUFKRS"];
                    dwQuery["ARAUFLFD"] = dwABP["ABPAUFLFD"];
                    dwQuery["ARAUFPOS"] = dwABP["ABPAUFPOS"];
                    dsResult = INTEXDBC.QueryABPR(dwQuery, 1);
                    dsTemp.Merge(dsResult);

                    //特征
                    dwQuery = INTEXDB.WASTAMM.NewRow();
                    dwQuery["WAMANDANT"] = dwABP["ABPMANDANT"];
                    dwQuery["WAART"] = dwABP["ABPART"];
                    // Article and colour records are keyed by the shortened two-character variant,
                    // not the full ABPVAR.
                    dwQuery["WAVAR"] = Left(dwABP["ABPVAR"].ToString(), 2);
                    dsResult = INTEXDBC.QueryWASTAMM(dwQuery, 1);
                    dsTemp.Merge(dsResult);

                    //辅助特征
                    dwQuery = INTEXDB.WAFARBEN.NewRow();
                    dwQuery["WAFMANDANT"] = dwABP["ABPMANDANT"];
                    dwQuery["WAFART"] = dwABP["ABPART"];
                    dwQuery["WAFVAR"] = Left(dwABP["ABPVAR"].ToString(), 2);
                    dsResult = INTEXDBC.QueryWAFARBEN(dwQuery, 2);
                    dsTemp.Merge(dsResult);

                    //工艺流程
                    dwQuery = INTEXDB.ABAUFM.NewRow();
                    dwQuery["ABAMANDANT"] = dwABP["ABPMANDANT"];
                    dwQuery["ABAAUFKRS"] = dwABP["ABPAUFKRS"];
                    dwQuery["ABAAUFLFD"] = dwABP["ABPAUFLFD"];
                    dwQuery["ABAAUFPOS"] = dwABP["ABPAUFPOS"];
                    dsResult = INTEXDBC.QueryABAUFM(dwQuery, 2);
                    dsTemp.Merge(dsResult);

                    //工艺流程
                    dwQuery = INTEXDB.ABFOLGE.NewRow();
                    dwQuery["ABFMANDANT"] = dwABP["ABPMANDANT"];
                    dwQuery["ABFAUFKRS"] = dwABP["ABPAUFKRS"];
                    dwQuery["ABFAUFLFD"] = dwABP["ABPAUFLFD"];
                    dwQuery["ABFAUFPOS"] = dwABP["ABPAUFPOS"];
                    dsResult = INTEXDBC.QueryABFOLGE(dwQuery, 2);
                    dsTemp.Merge(dsResult);

                    // Semicolon-joined supplier numbers already queried for this position, so a
                    // repeated ABFLIEFNR is looked up once; blank numbers are skipped, and the
                    // list restarts for each position.
                    string strList = "";
                    // The row collection is taken from the ABFOLGE result once, so reassigning
                    // dsResult inside the loop does not change what is enumerated.
                    foreach (DataRow dwABFOLGE in dsResult.Tables[0].Rows)
                    {
                        string strLIEFNR = dwABFOLGE["ABFLIEFNR"].ToString().Trim();
                        if (strLIEFNR == "") continue;
                        if (strList.Contains(strLIEFNR + ";")) continue;
                        strList = strList + strLIEFNR + ";";

                        dwQuery = INTEXDB.LIEFDAT.NewRow();
                        dwQuery["LSMANDANT"] = dwABFOLGE["ABFMANDANT"];
                        dwQuery["LSLIEFNR"] = dwABFOLGE["ABFLIEFNR"];
                        dsResult = INTEXDBC.QueryLIEFDAT(dwQuery, 2);
                        dsTemp.Merge(dsResult);
                    }

                    string strTxtLine = "";
                    string strTxtValue = "";

                    //特定训示
                    strTxtLine = dwABP["ABPAUFKRS"].ToString() + dwABP["ABPAUFLFD"].ToString() + "   ";
                    strTxtValue += GetCommentsFromTXTIND("AB3", strTxtLine).Trim();

                    //仓储说明
                    strTxtLine = dwABP["ABPAUFKRS"].ToString() + dwABP["ABPAUFLFD"].ToString() + dwABP["ABPAUFPOS"].ToString();
                    strTxtValue += GetCommentsFromTXTIND("ABP", strTxtLine).Trim();

                    // Both texts are joined and stored in ABPFILLER1 of the merged row, which the
                    // report prints as the storage note.
                    dwABP["ABPFILLER1"] = strTxtValue;
                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }

            return dsTemp;
        }
    }
}
