// Stand-in for the client of the INTEX report service, which runs the report's queries on the company's
// Oracle database. Neither can be had here: this client runs the same SQL, with its :NAME parameters, on a
// local SQLite file made from INTEX.sql beside it, and returns the rows as the service would.
using System.Data;
using System.Data.OracleClient;
using Mono.Data.Sqlite;

namespace INTEX.DataBase
{
    public class IntexReptServBLClient
    {
        private string dataFile;

        public IntexReptServBLClient(string dataFile)
        {
            this.dataFile = dataFile;
        }

        public DataSet Query(OracleCommand or1, string table)
        {
            DataSet dsResult = new DataSet();
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + dataFile))
            using (SqliteCommand command = new SqliteCommand(or1.CommandText, connection))
            {
                foreach (OracleParameter parameter in or1.Parameters)
                {
                    command.Parameters.AddWithValue(":" + parameter.ParameterName.TrimStart(':'), parameter.Value);
                }
                new SqliteDataAdapter(command).Fill(dsResult, table);
            }
            return dsResult;
        }
    }
}
