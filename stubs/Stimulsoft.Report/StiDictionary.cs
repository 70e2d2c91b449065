// Stand-in for the Stimulsoft reporting library: the report's dictionary of registered data.
using System.Collections.Generic;
using System.Data;

namespace Stimulsoft.Report.Dictionary
{
    public class StiDictionary
    {
        private Dictionary<string, DataTable> m_dataSources = new Dictionary<string, DataTable>();

        public IDictionary<string, DataTable> DataSources
        {
            get { return m_dataSources; }
        }

        public void RegData(string name, DataTable table)
        {
            m_dataSources[name] = table;
        }

        public DataTable GetDataSource(string name)
        {
            DataTable table;
            if (name != null && m_dataSources.TryGetValue(name, out table))
            {
                return table;
            }
            return null;
        }

        public void Clear()
        {
            m_dataSources.Clear();
        }
    }
}
