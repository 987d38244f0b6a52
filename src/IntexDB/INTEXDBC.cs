/*
 * Each Query method names one INTEX table and its key columns, and QueryByKeys turns them into an
 * equality SELECT with one bind parameter per key, which it runs through BaseFunction.Query, so
 * the report service answers when there is one and the Oracle connection otherwise. The key values
 * come from the given row's columns of the same names. A failing query is logged by Query and
 * gives an empty DataSet.
 */
using System.Data;
using System.Data.OracleClient;
using System.Linq;

namespace INTEX.DataBase.Tools
{
    /// <summary>
    /// The INTEX tables, each queried by the key columns of the query row.
    /// </summary>
    public class INTEXDBC : BaseFunction
    {
        public INTEXDBC(OracleConnection _OracleDB, IntexReptServBLClient _proxy)
            : base(_OracleDB, _proxy, "        ")
        {
        }

        public DataSet QueryABKOPF(DataRow dwThis, int option)
        {
            // The row must carry the ABK-prefixed columns, so an ABKOPF row works here but an
            // ABPOS row does not.
            return QueryByKeys("ABKOPF", dwThis, "ABKMANDANT", "ABKAUFKRS", "ABKAUFLFD");
        }

        public DataSet QueryABPOS(DataRow dwThis, int option)
        {
            return QueryByKeys("ABPOS", dwThis, "ABPMANDANT", "ABPAUFKRS", "ABPAUFLFD");
        }

        public DataSet QueryABPR(DataRow dwThis, int option)
        {
            // ABPR is keyed down to the position, so it gives the price rows of one position.
            return QueryByKeys("ABPR", dwThis, "ARMANDANT", "ARAUFKRS", "ARAUFLFD", "ARAUFPOS");
        }

        public DataSet QueryWASTAMM(DataRow dwThis, int option)
        {
            return QueryByKeys("WASTAMM", dwThis, "WAMANDANT", "WAART", "WAVAR");
        }

        public DataSet QueryWAFARBEN(DataRow dwThis, int option)
        {
            return QueryByKeys("WAFARBEN", dwThis, "WAFMANDANT", "WAFART", "WAFVAR");
        }

        public DataSet QueryABAUFM(DataRow dwThis, int option)
        {
            return QueryByKeys("ABAUFM", dwThis, "ABAMANDANT", "ABAAUFKRS", "ABAAUFLFD", "ABAAUFPOS");
        }

        public DataSet QueryABFOLGE(DataRow dwThis, int option)
        {
            return QueryByKeys("ABFOLGE", dwThis, "ABFMANDANT", "ABFAUFKRS", "ABFAUFLFD", "ABFAUFPOS");
        }

        public DataSet QueryLIEFDAT(DataRow dwThis, int option)
        {
            // Suppliers are found by client and supplier number alone.
            return QueryByKeys("LIEFDAT", dwThis, "LSMANDANT", "LSLIEFNR");
        }

        private DataSet QueryByKeys(string table, DataRow dwThis, params string[] keys)
        {
            OracleCommand or1 = new OracleCommand();
            // The keys LSMANDANT and LSLIEFNR give "SELECT * FROM LIEFDAT WHERE LSMANDANT =
            // :LSMANDANT AND LSLIEFNR = :LSLIEFNR"; table and column names go into the text, and
            // values are only bound.
            or1.CommandText = "SELECT * FROM " + table + " WHERE " + string.Join(" AND ", keys.Select(key => key + " = :" + key));
            foreach (string key in keys)
            {
                // Indexing the row by name throws if the row's table has no column of that name.
                or1.Parameters.Add(key, OracleType.VarChar).Value = dwThis[key];
            }
            // The result table carries the INTEX table's name, so callers can merge it into the
            // table of the same name in SETINTEXDB.
            return Query(or1, table);
        }
    }
}
