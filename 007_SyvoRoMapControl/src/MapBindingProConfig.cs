/*
 * Loads the map property-binding list from MapProConfig.xml in the configured config folder, held
 * in one lazily created instance. Each Item element's Text and BindingProName children become a
 * ProObject. Every ProObject is kept both in file order in the list and in a dictionary keyed by
 * BindingProName.
 */
using System.Collections.Generic;
using System.Xml;
using VCom.Windows;
using WelneTro.Services;
using System.IO;
using WelneTro;

namespace SyvoRo.MapControl
{
    /// <summary>
    /// 地图的属性绑定配置
    /// </summary>
    public class MapBindingProConfig
    {
        /// <summary>
        /// 主备配置文件名称
        /// </summary>
        public const string ConfigFileName = "\\MapProConfig.xml";
        /// <summary>
        /// Set by the first GetSingleObj call; after that the cached instance is returned and the
        /// file is not read again.
        /// </summary>
        private static MapBindingProConfig s_MapBindingProConfig = null;

        private List<ProObject> m_ListProObjects = new List<ProObject>();

        public List<ProObject> ListProObjects
        {
            get { return m_ListProObjects; }
        }

        private Dictionary<string, ProObject> m_dicbindingpronameAndPro = new Dictionary<string, ProObject>();

        public Dictionary<string,ProObject> DicbindingpronameAndPro
        {
            get { return m_dicbindingpronameAndPro; }
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        private MapBindingProConfig()
        {
            LoadConfig();
        }
        /// <summary>
        /// 得到单列
        /// </summary>
        public static MapBindingProConfig GetSingleObj()
        {
            if (s_MapBindingProConfig == null)
            {
                s_MapBindingProConfig = new MapBindingProConfig();
            }

            return s_MapBindingProConfig;
        }


        /// <summary>
        /// 读取属性绑定配置文件
        /// </summary>
        private void LoadConfig()
        {
            try
            {
                XmlDocument vDoc = new XmlDocument();
                // With no resolver, external DTDs and entities are not fetched while loading.
                vDoc.XmlResolver = null;
                vDoc.Load(UiServices.Path.ConfigPath + MapBindingProConfig.ConfigFileName);
                XmlElement element = vDoc.DocumentElement;
                XmlNodeList list = element.SelectNodes("Item");
                foreach (XmlNode node in list)
                {
                    var txt=node.SelectSingleNode("Text");
                    var probinding=node.SelectSingleNode("BindingProName");
                    ProObject proObj = new ProObject();
                    proObj.BindingProName = probinding.InnerText;
                    proObj.ProName = txt.InnerText;
                    m_ListProObjects.Add(proObj);
                    // Dictionary.Add throws on a duplicate BindingProName, and a missing child
                    // element causes a null dereference. Either one ends in the catch, keeping
                    // only the items added before it.
                    m_dicbindingpronameAndPro.Add(probinding.InnerText, proObj);
                }
            }
            catch
            {
                // Any failure, including a missing file, is only reported. The instance keeps
                // whatever was loaded, possibly nothing.
                TestHelper.OutputMsg("读取电子地图绑定配置文件出错", true);
            }

        }

    }

    /// <summary>
    /// 属性绑定对象
    /// </summary>
    public class ProObject
    {
        /// <summary>
        /// Filled from the Text element, while BindingProName is filled from the element of the
        /// same name.
        /// </summary>
        public string ProName { get; set; }
        public string BindingProName { get; set; }

    }
}
