using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.Text;
using ExcelX.ExcelLib;
using ReflectionStudio.Core.Events;

namespace INTEX.DataBase.Tools
{
    /// <summary>
    /// Base of the data and report classes: holds the Oracle connection, the report service client
    /// and one Excel agent.
    /// </summary>
    public class BaseFunction
    {
        public OracleConnection OracleDB;
        public IntexReptServBLClient proxy;
        public ExcelAgent exAgent = new ExcelAgent();

        public BaseFunction()
        {
        }

        public BaseFunction(OracleConnection _OracleDB, IntexReptServBLClient _proxy, string userID)
        {
            OracleDB = _OracleDB;
            proxy = _proxy;
        }

        /// <summary>
        /// This constructor leaves OracleDB and proxy null.
        /// </summary>
        public BaseFunction(Dictionary<string, object> dicParamater)
        {
        }

        /// <summary>
        /// value must not be null, and length must not be negative, or Substring throws.
        /// </summary>
        public string Left(string value, int length)
        {
            return value.Length <= length ? value : value.Substring(0, length);
        }

        public string Right(string value, int length)
        {
            // Pads then cuts as the callers use it: Right("000000" + "1234", 6) gives "001234",
            // and Right("  AB", 2) gives "AB".
            return value.Length <= length ? value : value.Substring(value.Length - length);
        }

        /// <summary>
        /// INTEX keeps Chinese text as GB2312 bytes in a single-byte character set: one character a byte.
        /// </summary>
        public string GetGB2312Value(string value)
        {
            // ISO-8859-1 turns each char from U+0000 to U+00FF back into the one byte it came
            // from, and GB2312 then reads those bytes, two to a Chinese character.
            return Encoding.GetEncoding("GB2312").GetString(Encoding.GetEncoding("ISO-8859-1").GetBytes(value));
        }

        /// <summary>
        /// The lines of the INTEX text table TXTIND of this kind and key, in line order, as one text.
        /// </summary>
        public string GetCommentsFromTXTIND(string kind, string key)
        {
            OracleCommand or1 = new OracleCommand();
            or1.CommandText = "SELECT * FROM TXTIND WHERE TXTITXTART = :TXTITXTART AND TXTISIND = :TXTISIND ORDER BY TXTIPOS";
            or1.Parameters.Add("TXTITXTART", OracleType.VarChar).Value = kind;
            or1.Parameters.Add("TXTISIND", OracleType.VarChar).Value = key;
            string strResult = "";
            foreach (DataRow dwTXTIND in Query(or1, "TXTIND").Tables["TXTIND"].Rows)
            {
                // The lines are joined as raw byte chars and decoded once at the end, so a
                // two-byte character split across two lines still decodes. With no rows the result
                // is "".
                strResult += dwTXTIND["TXTITXT"].ToString();
            }
            return GetGB2312Value(strResult);
        }

        /// <summary>
        /// Runs the command through the report service when there is one, else on the Oracle database.
        /// </summary>
        public DataSet Query(OracleCommand or1, string table)
        {
            DataSet dsResult = new DataSet();
            try
            {
                // The service is preferred, and OracleDB is used only when proxy is null.
                if (proxy != null)
                {
                    dsResult = proxy.Query(or1, table);
                }
                else
                {
                    or1.Connection = OracleDB;
                    new OracleDataAdapter(or1).Fill(dsResult, table);
                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
            return dsResult;
        }
    }
}
