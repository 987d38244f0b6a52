/*
 * Holds the report's data as a DataSet built by hand: the constructor adds eight tables of string
 * columns from space-separated name lists, and each property returns its table by name. Query
 * results merged into it with MissingSchemaAction.Ignore keep only the columns listed here.
 */
using System.Data;

namespace INTEX.DataBase
{
    /// <summary>
    /// The INTEX tables that the reports read, with their columns, all text.
    /// </summary>
    public class SETINTEXDB : DataSet
    {
        public SETINTEXDB()
        {
            AddTable("ABKOPF", "ABKMANDANT ABKAUFKRS ABKAUFLFD");
            // The query test expects ABPFILLER1 to hold each position's joined TXTIND text after
            // the query.
            AddTable("ABPOS", "ABPMANDANT ABPAUFKRS ABPAUFLFD ABPAUFPOS ABPART ABPVAR ABPFARBE ABPBESCHICH ABPDESS ABPCOLORIT ABPLIEFDAT ABPSOLLMENGE6 ABPFILLER1");
            AddTable("ABPR", "ARMANDANT ARAUFKRS ARAUFLFD ARAUFPOS ARWERT");
            AddTable("WASTAMM", "WAMANDANT WAART WAVAR WAFBRTL WAFGRQM");
            AddTable("WAFARBEN", "WAFMANDANT WAFART WAFVAR WAFZUART WAFZUSATZ WAFCOLORIT WAFBEZ WAFMUDESS");
            AddTable("ABAUFM", "ABAMANDANT ABAAUFKRS ABAAUFLFD ABAAUFPOS");
            AddTable("ABFOLGE", "ABFMANDANT ABFAUFKRS ABFAUFLFD ABFAUFPOS ABFLIEFNR");
            AddTable("LIEFDAT", "LSMANDANT LSLIEFNR LSNAME1 LSNAME2 LSSTRASSE1");
        }

        private void AddTable(string name, string columns)
        {
            DataTable table = Tables.Add(name);
            // The list is split on single spaces, one column per name, each typed as string.
            foreach (string column in columns.Split(' '))
            {
                table.Columns.Add(column, typeof(string));
            }
        }

        /// <summary>
        /// Each property looks its table up by name on every call.
        /// </summary>
        public DataTable ABKOPF { get { return Tables["ABKOPF"]; } }
        public DataTable ABPOS { get { return Tables["ABPOS"]; } }
        public DataTable ABPR { get { return Tables["ABPR"]; } }
        public DataTable WASTAMM { get { return Tables["WASTAMM"]; } }
        public DataTable WAFARBEN { get { return Tables["WAFARBEN"]; } }
        public DataTable ABAUFM { get { return Tables["ABAUFM"]; } }
        public DataTable ABFOLGE { get { return Tables["ABFOLGE"]; } }
        public DataTable LIEFDAT { get { return Tables["LIEFDAT"]; } }
    }
}
