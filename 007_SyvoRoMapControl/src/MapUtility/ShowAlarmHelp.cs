/*
 * Looks up an alarm help file path for a graphic item. A single XmlDocument instance, created
 * lazily, is loaded with XML text. A handler on the ChangeNodeEventArge event supplies the XPath
 * for the item, and the value of the first matching node is returned.
 */
using System.Xml;
using WelneTro.MapCtrl;

namespace SyvoRo.MapControl.MapUtility
{
    public class ShowAlarmHelp
    {
        private static ShowAlarmHelp s_ShowAlarmHelp;
        private XmlDocument m_doc;

        public event System.Func<GraphicItem, string> ChangeNodeEventArge;

        private ShowAlarmHelp()
        {
            m_doc = new XmlDocument();
            // A null resolver keeps the parser from fetching external resources such as DTDs.
            m_doc.XmlResolver = null;
        }

        /// <summary>
        /// 得到当前对象实例
        /// </summary>
        /// <returns>当前对象的实例</returns>
        private static ShowAlarmHelp getShowHelp()
        {
            if (s_ShowAlarmHelp == null)
            {
                s_ShowAlarmHelp = new ShowAlarmHelp();
            }
            return s_ShowAlarmHelp;
        }

        /// <summary>
        /// 得到当前报警的帮助文件
        /// </summary>
        /// <returns>返回帮助文件</returns>
        public static string GetAlarmHelpFilePath(GraphicItem graItem)
        {
            string strXmlFileData = null;
            ShowAlarmHelp showAlarmHelp = getShowHelp();
            showAlarmHelp.m_doc.LoadXml(strXmlFileData);
            var rootNode = showAlarmHelp.m_doc.DocumentElement;
            string strFineNodePath = showAlarmHelp.getFineNodeXpath(graItem);
            var fineNode = rootNode.SelectSingleNode(strFineNodePath);
            // Value holds text only for attribute or text nodes; an element match yields null.
            if (fineNode != null)
                return fineNode.Value;
            return null;
        }

        /// <summary>
        /// 得到当前报警的帮助文件的XPATH
        /// </summary>
        public string getFineNodeXpath(GraphicItem graItem)
        {
            string fineNodePath = null;
            if (ChangeNodeEventArge != null)
                fineNodePath = ChangeNodeEventArge(graItem);
            return fineNodePath; 
        }
    }
}
