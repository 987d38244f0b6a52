using System.Collections.Generic;
using System.Data;

namespace INTEX.DataBase.Tools
{
    /// <summary>
    /// The base of the reports: a report writes dsSource into a workbook through exAgent.
    /// </summary>
    public abstract class BaseReport : BaseFunction
    {
        public DataSet dsSource;

        public BaseReport()
        {
        }

        public BaseReport(Dictionary<string, object> dicParamater)
            : base(dicParamater)
        {
        }

        /// <summary>
        /// Callers set dsSource, and exAgent where it is shared, before this call. The tests pass
        /// "EXCEL".
        /// </summary>
        public abstract void WriteExcelReport(string fileType);
    }
}
