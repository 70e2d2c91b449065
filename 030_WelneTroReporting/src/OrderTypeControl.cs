using System.Collections.Generic;
using System.Windows.Controls;

namespace WelneTro.Reporting
{
    /// <summary>
    /// Holds the report's sort order: column names, each with true for ascending.
    /// </summary>
    public class OrderTypeControl : UserControl
    {
        private List<KeyValuePair<string, bool>> m_listOrderTypes = new List<KeyValuePair<string, bool>>();

        public List<KeyValuePair<string, bool>> ListOrderTypes
        {
            get { return m_listOrderTypes; }
            set { m_listOrderTypes = value; }
        }
    }
}
