/*
 * Keeps a separate history of entered text for each index name, stored in an XML file in a folder
 * beside the running assembly. The static constructor resolves the path template once and creates
 * the folder. Each public method then formats the template with the index name and loads the
 * document through CreateRecordDoc. It changes the root's child elements and saves the document
 * back. Entries are kept in document order with the oldest first, so SaveRecordXml appends at the
 * end and GetRecordXml reads backwards to return the newest first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Reflection;

namespace WelneTro.HistoryTextBoxLib
{
    public class HistoryMessage
    {
        /// <summary>
        /// Path template relative to the assembly directory, where {0} takes the index name; after
        /// type initialization it holds the absolute path because the static constructor prefixes
        /// it.
        /// </summary>
        public static String s_filePath = "\\HistoryRecord\\{0}_History.xml";
        private static string s_rootNodeName = "history";
        private static string s_recordItemNodeName = "node";
        private static string s_displayAttrName = "display";
        private static string s_maxAttrName = "max";
        /// <summary>
        /// Written into a root attribute only when a file is created; an existing file keeps its
        /// stored display and max values, and the methods below read those instead.
        /// </summary>
        public static int s_displayCount = 20;
        public static int s_maxhistoryCount = 100;

        static HistoryMessage()
        {
            var executingFilePath = Assembly.GetExecutingAssembly().Location;
            // Cuts the file name off the assembly location at the last backslash, leaving only its
            // directory.
            executingFilePath = executingFilePath.Substring(0, executingFilePath.LastIndexOf("\\"));
            HistoryMessage.s_filePath = executingFilePath + HistoryMessage.s_filePath;

            // The {0} placeholder sits only in the file name, so the directory part of the
            // template is already final here.
            var dir = Path.GetDirectoryName(s_filePath);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
        }

        private static void SetRootAttr(XElement element, string attrName, int value)
        {
            if (element != null)
            {
                element.SetAttributeValue(attrName, value);
            }
        }

        /// <summary>
        /// An unreadable file is overwritten with a new empty document, so its old entries are lost
        /// instead of an exception reaching the caller.
        /// </summary>
        private static XDocument CreateRecordDoc(string indexName)
        {
            XDocument xdoc = null;
            string filename = string.Format(HistoryMessage.s_filePath, indexName);
            if (File.Exists(filename))
            {
                try
                {
                    xdoc = XDocument.Load(filename);
                }
                catch
                {
                    xdoc = CreateXDoc(xdoc, filename);
                }
            }
            else
            {
                xdoc = CreateXDoc(xdoc, filename);
            }

            return xdoc;
        }

        /// <summary>
        /// The incoming xdoc argument is replaced, never read; the new document is saved at once so
        /// the file exists on disk before any edit.
        /// </summary>
        private static XDocument CreateXDoc(XDocument xdoc, string filename)
        {
            xdoc = new XDocument();
            xdoc.Declaration = new XDeclaration("1.0", "utf-8", "yes");
            XElement root = new XElement(HistoryMessage.s_rootNodeName);
            SetRootAttr(root, HistoryMessage.s_displayAttrName, s_displayCount);
            SetRootAttr(root, HistoryMessage.s_maxAttrName, s_maxhistoryCount);
            xdoc.Add(root);
            xdoc.Save(filename);
            return xdoc;
        }

        public static void DeleteRecord(string indexName, string value)
        {
            if (string.IsNullOrEmpty(indexName) || string.IsNullOrEmpty(value))
            {
                return;
            }
            // Whitespace-only values are rejected, but other values are matched and stored
            // untrimmed.
            if (string.IsNullOrEmpty(value.Trim()))
            {
                return;
            }
            XDocument xdoc = CreateRecordDoc(indexName);
            if (xdoc != null)
            {
                XElement root = xdoc.Root;
                if (root != null)
                {
                    // Exact, case-sensitive comparison on element text; only the first match is
                    // removed.
                    var query = from e in root.Elements() where e.Value == value select e;
                    if (query.Count() > 0)
                    {
                        query.ElementAt(0).Remove();
                    }
                }
            }

            string filename = string.Format(HistoryMessage.s_filePath, indexName);
            xdoc.Save(filename);
        }

        public static void SaveRecordXml(string indexName, string value)
        {
            if (string.IsNullOrEmpty(indexName) || string.IsNullOrEmpty(value))
            {
                return;
            }
            if (string.IsNullOrEmpty(value.Trim()))
            {
                return;
            }

            XDocument xdoc = CreateRecordDoc(indexName);
            if (xdoc != null)
            {
                XElement root = xdoc.Root;
                if (root != null)
                {
                    int maxCount = Convert.ToInt32(root.Attribute(HistoryMessage.s_maxAttrName).Value);
                    // Removing an identical older entry before appending moves it to the newest
                    // position instead of storing it twice.
                    var query = from e in root.Elements() where e.Value == value select e;
                    if (query.Count() > 0)
                    {
                        query.ElementAt(0).Remove();
                    }

                    // Counted after the removal above. Example with max 100 and 100 stored
                    // entries: a new value takes the else branch, the oldest entry is dropped and
                    // the count stays 100; a value already present first drops the count to 99 and
                    // is simply appended.
                    if (root.Elements().Count() < maxCount)
                    {
                        root.Add(new XElement(HistoryMessage.s_recordItemNodeName, value));
                    }
                    else
                    {
                        XElement element = root.Elements().First();
                        if (element != null)
                        {
                            element.Remove();
                        }

                        root.Add(new XElement(HistoryMessage.s_recordItemNodeName, value));
                    }
                }
            }

            string filename = string.Format(HistoryMessage.s_filePath, indexName);
            xdoc.Save(filename);
        }

        public static ObservableCollection<string> GetRecordXml(string indexName)
        {
            ObservableCollection<string> obItems = new ObservableCollection<string>();
            if (!string.IsNullOrEmpty(indexName))
            {
                string filename = string.Format(HistoryMessage.s_filePath, indexName);
                // A missing file yields an empty list without creating the file, unlike the save
                // and delete paths.
                if (!File.Exists(filename))
                {
                    return obItems;
                }

                XDocument xdoc = CreateRecordDoc(indexName);
                if (xdoc != null)
                {
                    XElement root = xdoc.Root;
                    if (root != null && root.Elements().Count() > 0)
                    {
                        int displayCount = Convert.ToInt32(root.Attribute(HistoryMessage.s_displayAttrName).Value);
                        int elementCount = root.Elements().Count();

                        // Walks from the last, newest element backwards; elementCount - i - 1 is
                        // how many entries were already taken. Example with 30 elements and
                        // display 20: i runs from 29 down to 10, returning the 20 newest, newest
                        // first.
                        for (int i = elementCount - 1; i >= 0; i--)
                        {
                            if (elementCount - i - 1 >= displayCount)
                            {
                                break;
                            }

                            XElement element = root.Elements().ElementAt(i);

                            if (element != null)
                            {
                                obItems.Add(element.Value);
                            }
                        }
                    }
                }
            }
            return obItems;
        }
    }
}
