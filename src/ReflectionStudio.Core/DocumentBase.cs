using System.Collections.Generic;
using System.Windows.Controls;

namespace ReflectionStudio.Components.UserControls
{
    /// <summary>
    /// The base of the host's documents: the host creates a document and calls SetUp with its parameters.
    /// </summary>
    public class DocumentBase : UserControl
    {
        /// <summary>
        /// The base does nothing with the parameters.
        /// </summary>
        public virtual void SetUp(Dictionary<string, object> dicParamater)
        {
        }
    }
}
