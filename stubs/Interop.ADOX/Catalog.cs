// Stands in for the COM interop assembly of "Microsoft ADO Ext. for DDL and Security" (ADOX), which an
// SDK-style build cannot generate. It reaches the same COM object, "ADOX.Catalog", by its ProgID at run
// time, so Access database files are created for real (Windows with the Jet/ACE OLE DB provider only).
using System;
using System.Reflection;

namespace ADOX
{
    /// <summary>
    /// ADOX catalog: Create makes a new, empty database as the connection string describes and
    /// returns its open connection.
    /// </summary>
    public class Catalog
    {
        private readonly object m_catalog = Activator.CreateInstance(Type.GetTypeFromProgID("ADOX.Catalog", true));

        public object Create(string ConnectString)
        {
            return m_catalog.GetType().InvokeMember("Create", BindingFlags.InvokeMethod, null, m_catalog, new object[] { ConnectString });
        }
    }
}
