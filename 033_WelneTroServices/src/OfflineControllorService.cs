/*
 * Keeps two offline settings, an on/off flag and a fallback card number. They are loaded from an
 * XML file when the object is constructed, and SaveConfig writes them back to the same file.
 * Reading accepts any root element and takes its EnableOffline and UniversalCard children, while
 * saving writes them under a root named config.
 */
namespace WelneTro.Services
{
    using System;
    using System.IO;
    using System.Xml.Linq;

    public class OfflineControllorService
    {
        public bool EnableOffline { get; set; }
        public long UniversalCardData { get; set; } //离线时的万能卡号

        private string m_configfileName = "";
        /// <summary>
        /// A missing file or unreadable XML leaves the defaults false and 0. The file name is kept
        /// either way, so SaveConfig creates the file when it does not exist yet.
        /// </summary>
        public OfflineControllorService(string configFileName)
        {
            m_configfileName = configFileName;
            if (File.Exists(configFileName))
            {
                try
                {
                    using (FileStream fs = new FileStream(m_configfileName, FileMode.Open, FileAccess.Read))
                    {
                        XDocument doc = XDocument.Load(fs);
                        XElement root = doc.Root;
                        if (root != null)
                        {
                            XElement elementEnableOffline = root.Element("EnableOffline");
                            if (elementEnableOffline != null)
                            {
                                bool bResult;
                                // Each element is parsed on its own, so an unparsable flag stays
                                // false while a valid UniversalCard is still read.
                                if (bool.TryParse(elementEnableOffline.Value, out bResult))
                                {
                                    EnableOffline = bResult;
                                }
                            }

                            XElement elementUniversalCard = root.Element("UniversalCard");
                            if (elementUniversalCard != null)
                            {
                                long lResult;
                                if (long.TryParse(elementUniversalCard.Value, out lResult))
                                {
                                    UniversalCardData = lResult;
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
            }
        }

        public void SaveConfig()
        {
            XDocument doc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"));
            XElement root = new XElement("config");
            doc.Add(root);

            XElement element = new XElement("EnableOffline");
            // bool.ToString gives True or False, which bool.TryParse accepts on the next load, so
            // both values round-trip.
            element.Value = EnableOffline.ToString();
            root.Add(element);

            XElement elementUniversalCard = new XElement("UniversalCard");
            elementUniversalCard.Value = UniversalCardData.ToString();
            root.Add(elementUniversalCard);

            if (File.Exists(m_configfileName))
            {
                // The attributes are reset first because File.Delete fails on a read-only file.
                File.SetAttributes(m_configfileName, FileAttributes.Normal);
                File.Delete(m_configfileName);
            }

            // Only the write is guarded. The old file is already deleted by this point, so a
            // failed write leaves no file and still returns normally, while errors from the delete
            // above reach the caller.
            try
            {
                using (var fileStream = new FileStream(m_configfileName, FileMode.Create, FileAccess.ReadWrite))
                {
                    doc.Save(fileStream);
                }
            }
            catch (System.Exception)
            {

            }
        }
    }
}
