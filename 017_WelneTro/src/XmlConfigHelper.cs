/*
 * Keeps one XML configuration file in memory. Construction, or Init from a subclass, loads the
 * file or starts an empty document with a root named rootName, then passes the root to ParseRoot.
 * Callers read and write simple values under the root with TryGetRootChildValue and
 * SetRootChildValue. SaveConfig lets FillRoot update the root, writes a temporary file, then moves
 * it over the original. Load and save errors are logged through TestHelper.OutputMsg rather than
 * thrown.
 */
using System;
using System.Xml.Linq;
using System.IO;

namespace WelneTro
{
    /// <summary>
    /// Xml配置帮助类
    /// </summary>
    public class XmlConfigHelper
    {
        /// <summary>
        /// 文件名
        /// </summary>
        private string m_fileName;
        /// <summary>
        /// 根名称
        /// </summary>
        private string m_rootName;

        /// <summary>
        /// Null if ReadConfig failed; SaveConfig then fails inside its try block and only logs.
        /// </summary>
        private XDocument m_xDoc;
        /// <summary>
        /// xml文档根元素
        /// </summary>
        public XElement Root
        { get; private set; }

        public XmlConfigHelper(string fileName, string rootName = "Config")
        {
            Init(fileName, rootName);
        }

        /// <summary>
        /// For subclasses that must call Init themselves; until they do, Root is null and both
        /// value accessors return false.
        /// </summary>
        protected XmlConfigHelper()
        {
        }

        protected void Init(string fileName, string rootName = "Config")
        {
            m_fileName = fileName;
            m_rootName = rootName;
            ReadConfig();
        }

        /// <summary>
        /// 解析根元素
        /// </summary>
        /// <param name="xRoot">根元素</param>
        protected virtual void ParseRoot(XElement xRoot)
        {

        }

        /// <summary>
        /// 填充根元素
        /// </summary>
        /// <param name="xRoot">根元素</param>
        protected virtual void FillRoot(XElement xRoot)
        {

        }

        /// <summary>
        /// 读取配置
        /// </summary>
        private void ReadConfig()
        {
            try
            {
                XDocument xDoc;
                XElement root;
                if (File.Exists(m_fileName))
                {
                    using (FileStream fileStream = new FileStream(m_fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        xDoc = XDocument.Load(fileStream);
                    }
                }
                else
                {
                    xDoc = new XDocument();
                    xDoc.Declaration = new XDeclaration("1.0", "utf-8", "yes");
                }
                // A new document has no root yet, so one named m_rootName is added. A loaded file
                // keeps its own root name even when that differs from m_rootName.
                if (xDoc.Root == null)
                {
                    root = new XElement(m_rootName);
                    xDoc.Add(root);
                }

                m_xDoc = xDoc;
                Root = m_xDoc.Root;
                // When reached from the public constructor, this virtual call runs before a
                // subclass's constructor body, so an override sees only values set by field
                // initializers.
                ParseRoot(Root);
            }
            catch (Exception ex)
            {
                TestHelper.OutputMsg(String.Format("读取xml配置失败, 原因: {0}", ex.Message), true);
            }
        }

        /// <summary>
        /// 保存配置
        /// </summary>
        public void SaveConfig()
        {
            try
            {
                XDocument xDoc = m_xDoc;
                FillRoot(xDoc.Root);
                // Writing to m_fileName plus .tmp first leaves the existing file intact if
                // serialization throws.
                string tmpFileName = m_fileName + ".tmp";
                using (FileStream fileStream = new FileStream(tmpFileName, FileMode.Create, FileAccess.Write, FileShare.Write))
                {
                    xDoc.Save(fileStream);
                }
                if (File.Exists(m_fileName))
                {
                    // Clearing attributes such as read-only lets Delete succeed. The delete is
                    // needed because File.Move fails when the destination already exists.
                    File.SetAttributes(m_fileName, FileAttributes.Normal);
                    File.Delete(m_fileName);
                }
                File.Move(tmpFileName, m_fileName);
            }
            catch (Exception ex)
            {
                TestHelper.OutputMsg(String.Format("保存xml配置失败, 原因: {0}", ex.Message), true);
            }
        }

        /// <summary>
        /// 获取根元素下指定子元素的值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="elementName">子元素名</param>
        /// <param name="value">子元素的值</param>
        /// <returns></returns>
        public bool TryGetRootChildValue<T>(string elementName, out T value)
        {
            // Only string, int and float are handled; any other T, a missing element or unparsable
            // text returns false with value left at default(T). For example, <Port>8080</Port>
            // read as int gives 8080 and true, but read as double gives 0 and false.
            bool result = false;
            Type opType = typeof(T);
            value = default(T);
            if (null != Root && !String.IsNullOrEmpty(elementName))
            {
                var element = Root.Element(elementName);
                if (null != element)
                {
                    if (opType == typeof(String))
                    {
                        // The cast goes through object because T is unconstrained and cannot be
                        // cast from string directly.
                        value = (T)(object)element.Value;
                        result = true;
                    }
                    else
                    {
                        if (opType == typeof(int))
                        {
                            int tmpInt;
                            if (int.TryParse(element.Value, out tmpInt))
                            {
                                value = (T)(object)tmpInt;
                                result = true;
                            }
                        }
                        else
                        {
                            float tmpFloat;
                            // float.TryParse uses the current culture, so a decimal such as 1.5
                            // saved under one culture may fail to parse under another.
                            if ((opType == typeof(float)) && (float.TryParse(element.Value, out tmpFloat)))
                            {
                                value = (T)(object)tmpFloat;
                                result = true;
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 设置根元素下指定子元素的值
        /// </summary>
        /// <param name="elementName"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool SetRootChildValue(string elementName, object value)
        {
            bool result = false;
            if ((null != Root) && (null != value) && (!String.IsNullOrEmpty(elementName)))
            {
                // SetElementValue creates or replaces the child with value.ToString(), and the
                // change stays in memory until SaveConfig. A null value returns false and leaves
                // any existing element untouched.
                Root.SetElementValue(elementName, value.ToString());
                result = true;
            }
            return result;
        }
    }
}
