/*
 * Builds a context menu from an XML file under WorkStationConfigPath/CustomizeMenu. Each menu
 * element in that file becomes one item, keyed by its text attribute. When an item is pressed,
 * reflection resolves a target type, either the type passed in or the element's ObjectType
 * attribute. A new instance of that type is created with the Data list as constructor arguments,
 * and the public parameterless method named by invokeMethod is called on it. Data must hold
 * suitable constructor arguments before a click. Delete assumes Data[0] is an EditeMapControl.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;
using SyvoRo.Windows.Controls;
using WelneTro.Services;
using VCom.Windows;
using WelneTro.Utility.MultiLanguage;

namespace SyvoRo.MapControl
{
    /// <summary>
    /// 菜单基本定义类
    /// </summary>
    public class UiBaseCustomizeMenu : ContextMenu
    {
        /// <summary>
        /// The constructor arguments for every menu action; Delete also reads element 0 as the map
        /// control.
        /// </summary>
        private List<object> m_Data;
        public List<object> Data
        {
            get { return m_Data; }
            set { m_Data = value; }
        }

        private string m_FilePath;
        /// <summary>
        /// Set by getXmlDocument, so it holds the root of the last file loaded.
        /// </summary>
        private XmlElement m_RootElement;      //菜单配置xml文件根节点
        public UiBaseCustomizeMenu() 
        {
            m_Data = new List<object>();
        }

        /// <summary>
        /// 得到xml文件路径
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private Dictionary<string,XmlNode> getXmlDocument(string fileName)
        {
            Dictionary<string, XmlNode> dicXmlNode=new Dictionary<string,XmlNode>();
            try
            {
                // For example, fileName "EditeMapControl" loads
                // .../CustomizeMenu/EditeMapControl.xml.
                m_FilePath = UiServices.Path.WorkStationConfigPath + "/CustomizeMenu/" + fileName + ".xml";
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(m_FilePath);
                
                m_RootElement = doc.DocumentElement;
                XmlNodeList xmlNodeList = m_RootElement.SelectNodes("menu");
                foreach (XmlNode node in xmlNodeList)
                {
                    // A menu element without a text attribute, or two with the same text, throws
                    // here, which discards the whole dictionary.
                    string headerText = node.Attributes["text"].Value;
                    dicXmlNode.Add(headerText, node);
                }
            }
            catch
            {
                // Any failure to load or parse gives null, not a partial dictionary.
                return null;
            }
            return dicXmlNode;
        }

        /// <summary>
        /// 根据传入参数生成菜单
        /// </summary>
        /// <param name="dicXmlNode">传入参数</param>
        public virtual ContextMenu PackageMenu(Dictionary<string,XmlNode> dicXmlNode,Type type)
        {
            // Items are appended to this menu, so building it a second time adds a duplicate of
            // every item.
            foreach (KeyValuePair<string, XmlNode> keyValue in dicXmlNode)
            {
                MenuItem item = new MenuItem();
                item.Margin = new Thickness(0);
                // The header is localized from the key, while Tag keeps the raw key that the click
                // handler uses to find the XML node again.
                item.Header = MultiLanguageHelper.GetMultiLanguage(keyValue.Key);
                item.Tag = keyValue.Key;
                item.Background = Brushes.Transparent;
                this.Items.Add(item);

                //事件添加
                item.PreviewMouseDown +=
                delegate(object sender, System.Windows.Input.MouseButtonEventArgs mouseEvent)
                {
                    // This runs on any mouse button press over the item, before a Click would
                    // fire.
                    XmlAttribute typenameAtt = keyValue.Value.Attributes["ObjectType"];             //通过反射得到类型字符串
                    string typename = null;
                    Type clickType = type;
                    if (typenameAtt != null)
                    {
                        typename = typenameAtt.Value;
                        // An ObjectType attribute on an item overrides the type for that click only.
                        clickType = Type.GetType(typename);
                        // An ObjectType name that Type.GetType cannot resolve makes the click do
                        // nothing.
                        if (clickType == null)
                        {
                            return;
                        }
                    }

                    Assembly mapCtrlAssem = null;
                    mapCtrlAssem = Assembly.GetAssembly(clickType);
                    
                    // The Tag holds this item's key, so this finds the same node as
                    // keyValue.Value.
                    string methodName = dicXmlNode[(sender as MenuItem).Tag.ToString()].Attributes["invokeMethod"].Value;
                    System.Reflection.MethodInfo getMethod = clickType.GetMethod(methodName);

                    // An invokeMethod name with no matching public method makes the click do
                    // nothing.
                    if (getMethod == null)
                    {
                        return;
                    }

                    // A new instance is built on every click, picking the constructor that matches
                    // the Data elements, e.g. a Data list holding one EditeMapControl needs a
                    // constructor taking that single argument.
                    object instance = mapCtrlAssem.CreateInstance(clickType.ToString(), true, System.Reflection.BindingFlags.Default, null, this.Data.ToArray(), null, null);
                    // No arguments are passed, so the named method must take no parameters.
                    getMethod.Invoke(instance, null);
                };
            }

            return this;            
        }

        /// <summary>
        /// 菜单生成
        /// </summary>
        /// <param name="type">菜单类型</param>
        /// <returns>基类菜单</returns>
        public virtual ContextMenu GetMenu(Type type)
        {                  
            // The XML file is named after the type's simple name, e.g. a type named
            // EditeMapControl loads EditeMapControl.xml.
            return PackageMenu(getXmlDocument(type.Name),type);
        }

        public virtual ContextMenu GetMenu(string fileName, Type type)
        {
            // Loading through getXmlDocument first also sets m_RootElement, which the next line
            // reads.
            Dictionary<string, XmlNode> dicXmlNode = getXmlDocument(fileName);
            XmlAttribute typenameAtt = m_RootElement.Attributes["ObjectType"];//因为各种类型的名字都不一样就通过反射得到类型字符串 
            PackageMenu(dicXmlNode, type);
            return this;
        }

        /// <summary>
        /// 菜单删除
        /// </summary>
        public void Delete()
        {
            VCom.Windows.UiMessageBox.OKAndCanelEvenTreatment e = null;
            // Data[0] must be an EditeMapControl, or the cast throws.
            EditeMapControl mapControl = (EditeMapControl)Data[0];
            // The confirmation appears only while something is selected; otherwise Delete does
            // nothing.
            if (mapControl.SelectItem != null)
            {
                string message = "是否删除?";
                string messageTitle = "提示";
                UiMessageButtons button = UiMessageButtons.OKANDCANCEL;
                if (e == null)
                {
                    e = new UiMessageBox.OKAndCanelEvenTreatment(result => {
                        if (result == DialogResult.Yes)
                        {
                            // The item is removed only on Yes, and it is whatever SelectItem holds
                            // when the dialog returns.
                            mapControl.mMapCtrl.UiMapCanvas.RemoveItem(mapControl.SelectItem);
                        }

                    });
                }
                UiMessageBox.ShowDialog(message, messageTitle, button, e);
            }
        }
    }
}
