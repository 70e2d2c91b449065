/*名字空间 WelneTro.HelpManager.HelpBrowse.cs
*功能：帮助游览区
*/
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Xml.Linq;
using System.IO;

namespace WelneTro.HelpManager
{
    /// <summary>
    /// Holds the fields of one help entry as LoadXML reads them from a HelpItem element; any
    /// attribute missing in the XML leaves its field null.
    /// </summary>
    public struct HelpInfo
    {
        /// <summary>
        /// LoadXML stores this as the XML file's folder followed by the attribute value, so it is a
        /// path relative to that folder made full.
        /// </summary>
        public string m_strImagePath;
        public string m_strDescribe;
        /// <summary>
        /// Filled from the "OperFile" attribute of the entry.
        /// </summary>
        public string m_strOpenFile;
        public string m_strTitle;
    }
    /// <summary>
    /// The effect handed to HelpItem.ShowItem when items are revealed one after another; only one
    /// value exists.
    /// </summary>
    public enum ShowEffect
    {
        ShowEffect_Fadeout,
    }
    /// <summary>
    /// HelpBrowse.xaml 的交互逻辑
    /// </summary>
    public partial class HelpBrowse : System.Windows.Controls.UserControl,System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Raised with the clicked item and its index in m_HelpItemList, or -1 when the sender is
        /// not a HelpItem.
        /// </summary>
        public event System.EventHandler<MouseHelpItemEventArgs> MouseLeftHelpItemHandler;
        public event System.EventHandler<MouseHelpItemEventArgs> MouseDoubleHelpItemHandler;
        public HelpBrowse()
        {
            InitializeComponent();
        }
        /// <summary>
        /// LoadXML clears this on every call and sets it only when bRoot is true, so after a
        /// non-root load it stays empty.
        /// </summary>
        public string RootPath { get; set; }
        public string LoadPath { get; set; }
        public string HelpTitle { get; set; }
        public string HelpDescribe { get; set; }      
        /// <summary>
        /// Only appends the entry's data; no HelpItem control is made for it until CalculateItem
        /// runs. It always returns true.
        /// </summary>
        public bool InsertHelpItem(HelpInfo Item)
        {
       
            m_HelpInfoList.Add(Item);
            return true;
        }
        /// <summary>
        /// Lays the items out as a snake: rows of items joined by HelpLine connectors, each row
        /// running the opposite way to the one before, with a connector panel between rows. It
        /// first tries to reattach panels cached by ShowCompleted for the current XML path; that
        /// cache is used only if the number of cached panels matches the count ShowCompleted
        /// stored, and is kept only if it yields exactly one HelpItem per loaded entry, otherwise
        /// the panel is cleared and the layout rebuilt.
        /// </summary>
        public void CalculateItem()
        {
            if (m_HelpIsEndLoaded.ContainsKey(m_helpXmlPath) && m_HelpChildPannel.ContainsKey(m_helpXmlPath) && m_HelpChildPannel.Count > 0 && m_HelpChildPannel[m_helpXmlPath].Count == m_HelpIsEndLoaded[m_helpXmlPath])
            {
                int iCount = 0;
                foreach (var item in m_HelpChildPannel[m_helpXmlPath])
                {
                    mStackPanel.Children.Add(item);
                    foreach (var Obj in item.Children)
                    {
                        if (Obj is HelpItem)
                        {
                            m_HelpItemList.Add((HelpItem)Obj);
                            iCount++;
                        }
                    }
                }
                if (iCount == m_HelpInfoList.Count)
                {
                    return;
                }
                mStackPanel.Children.Clear();
            }

            // New HelpItem controls are made only when their number differs from the entries;
            // m_bFlash marks that the reveal animation must run again once they load.
            int count = m_HelpInfoList.Count;
            if (count != m_HelpItemList.Count)
            {
                m_HelpItemList.Clear();
                m_bFlash = true;
                for (int i = 0; i < count; i++)
                {
                    HelpItem item = new HelpItem();
                    item.HelpXmlPath = m_helpXmlPath;
                    item.SetHelpInfo(m_HelpInfoList[i]);
                    item.MouseDoubleClick += item_MouseDoubleClick;
                    item.MouseLeftButtonDown += item_MouseLeftButtonDown;
                    // Only the last item gets a Loaded handler, so the animation starts once the
                    // whole chain is in the visual tree.
                    if (i == count - 1)
                    {
                        item.Loaded += item_LastItemLoaded;
                    }
                    m_HelpItemList.Add(item);
                }
            }
            // Remembered so ArrangeOverride can tell when the panel size has changed since this
            // layout.
            m_size = new Size(mStackPanel.ActualWidth, mStackPanel.ActualHeight);
            //计算一行能放多少个
            if (count > 0)
            {
                HelpItem item = m_HelpItemList[0];
                int iInterval = (int)HelpLine.DefaultWidth;
                int iWidth = (int)item.Width;
                //计算记录数
                int ItemCount = (int)((mStackPanel.ActualWidth + iInterval) / (iWidth + iInterval));

                // Row width is ItemCount times item width, gap and both side margins (counted as
                // twice the right margin), less one gap. With the numbers above and a right margin
                // of 5: (150+50+10)*4-50 = 790.
                int iLayerWitdh = ((int)(item.Width + iInterval + (int)item.Margin.Right * 2) * ItemCount) - iInterval;

                // A panel narrower than one item gives ItemCount 0, and then nothing is placed.
                if (ItemCount > 0)
                {
                    //显示满一行的数据
                    for (int i = 0; i < count; )
                    {
                        //1.帮助记录Panel
                        System.Windows.Controls.StackPanel helpPanel = new System.Windows.Controls.StackPanel();
                        helpPanel.Width = iLayerWitdh;
                        mStackPanel.Children.Add(helpPanel);
                        helpPanel.Orientation = System.Windows.Controls.Orientation.Horizontal;
                        helpPanel.HorizontalAlignment = HorizontalAlignment.Center;
                        helpPanel.VerticalAlignment = VerticalAlignment.Center;
                        // i/ItemCount is the row number: with 4 per row, items 0–3 form row 0
                        // (left to right) and items 4–7 form row 1 (right to left), so each row
                        // begins under the end of the row above.
                        bool bForward = (i / ItemCount) % 2 == 0;
                        helpPanel.FlowDirection = bForward ? FlowDirection.LeftToRight : System.Windows.FlowDirection.RightToLeft;
                        // i only advances here, so the outer loop starts a new row panel each time
                        // this one fills up or the items run out.
                        for (int j = 0; j < ItemCount && i < count; i++, j++)
                        {
                            // Every item except the first is preceded by a connector, and
                            // SetNextLine links the previous item to that connector.
                            if (i > 0)
                            {
                                HelpLine line = new HelpLine();
                                // j == 0 means the item opens a new row, so its connector goes
                                // vertically in its own panel, inserted just before the row panel
                                // added above so it sits between the two rows.
                                if (j == 0)//第一列设置为向下
                                {
                                    line.ArrowsDirection = HelpLine.Direction.Bottom;
                                    System.Windows.Controls.StackPanel tempPanel = new System.Windows.Controls.StackPanel();
                                    tempPanel.Width = iLayerWitdh;
                                    tempPanel.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                                    mStackPanel.Children.Insert(mStackPanel.Children.Count - 1, tempPanel);

                                    // A forward row follows a reversed row that ended at the left,
                                    // so the connector is left-aligned and pushed in by half an
                                    // item width to sit under that item's centre; the reversed
                                    // case mirrors this on the right.
                                    if (bForward)
                                    {
                                        line.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                                        line.Margin = new Thickness(iWidth >> 1, 0, 0, 0);
                                    }
                                    else
                                    {
                                        line.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                                        line.Margin = new Thickness(0, 0, iWidth >> 1, 0);
                                    }
                                    tempPanel.Children.Add(line);
                                }
                                else
                                {
                                    // Inside a row the arrow direction follows the row's flow
                                    // direction.
                                    line.ArrowsDirection = bForward ? HelpLine.Direction.Left : HelpLine.Direction.Right;
                                    helpPanel.Children.Add(line);
                                }
                                m_HelpItemList[i - 1].SetNextLine(line);
                            }
                            helpPanel.Children.Add(m_HelpItemList[i]);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Starts the sequential reveal once after a rebuild; clearing m_bFlash makes later Loaded
        /// events of the same item do nothing.
        /// </summary>
        private void item_LastItemLoaded(object sender, RoutedEventArgs e)
        {
            if (m_bFlash)
            {
                this.Loaded -= (item_LastItemLoaded);
                ShowAllItem();
                m_bFlash = false;
            }
        }

        void item_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (MouseLeftHelpItemHandler != null)
            {
                HelpItem item = sender as HelpItem;
                MouseLeftHelpItemHandler.Invoke(this, new MouseHelpItemEventArgs(item, item != null ? m_HelpItemList.IndexOf(item) : -1));
            }
        }

        void item_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (MouseDoubleHelpItemHandler != null)
            {
                HelpItem item = sender as HelpItem;
                MouseDoubleHelpItemHandler.Invoke(this, new MouseHelpItemEventArgs(item, item != null ? m_HelpItemList.IndexOf(item) : -1));
            }
        }
        //加载XML帮助文件
        public bool LoadXML(string strXmlFile,bool bRoot = true)
        {
            try
            {
                m_helpXmlPath = strXmlFile;
                m_HelpItemList.Clear();
                mStackPanel.Children.Clear();
                m_HelpInfoList.Clear();
                LoadPath = String.Empty;
                RootPath = String.Empty;
                HelpTitle = string.Empty;
                HelpDescribe = string.Empty;
                if (!System.IO.File.Exists(strXmlFile))
                {
                    return false;
                }
                System.Xml.Linq.XDocument document = null;
                try
                {
                    using (System.IO.FileStream fs = new FileStream(strXmlFile, FileMode.Open, FileAccess.Read))
                    {
                        if (fs != null)
                        {
                            document = XDocument.Load(fs);
                        }
                    }
                }
                catch (Exception)
                {
                }
                if (document != null)
                {
                    // The folder is everything up to and including the last backslash:
                    // "C:\help\main.xml" gives "C:\help\". A path without a backslash makes
                    // Substring throw, which the outer catch turns into false.
                    string strPath = strXmlFile.Substring(0, strXmlFile.LastIndexOf(@"\")) + @"\";
                    if (bRoot)
                    {
                        RootPath = strPath;
                    }
                    LoadPath = strPath;
                    System.Xml.Linq.XAttribute attribute = document.Root.Attribute("HelpTitle");
                    if (attribute != null)
                    {
                        HelpTitle = attribute.Value;
                    }
                    attribute = document.Root.Attribute("HelpDescribe");
                    if (attribute != null)
                    {
                        HelpDescribe = attribute.Value;
                    }
                    // Only direct children named HelpItem are read, in document order, which
                    // becomes the display and reveal order.
                    IEnumerable<System.Xml.Linq.XElement> Querry = document.Root.Elements("HelpItem");
                    foreach (var item in Querry)
                    {
                        if (item != null)
                        {
                            HelpInfo info = new HelpInfo();
                            attribute = item.Attribute("Title");
                            if (attribute != null)
                            {
                                info.m_strTitle = attribute.Value;
                            }
                            attribute = item.Attribute("ImagePath");
                            if (attribute != null)
                            {
                                info.m_strImagePath = strPath + attribute.Value;
                            }
                            attribute = item.Attribute("OperFile");
                            if (attribute != null)
                            {
                                info.m_strOpenFile = attribute.Value;
                            }
                            attribute = item.Attribute("Describe");
                            if (attribute != null)
                            {
                                info.m_strDescribe = attribute.Value;
                            }
                            InsertHelpItem(info);
                        }
                    }
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }
        /// <summary>
        /// Reveals only the first item; ShowCompleted chains the rest one by one. Returns false
        /// when no entries are loaded.
        /// </summary>
        public bool ShowAllItem()
        {
            return m_HelpInfoList.Count > 0 && m_HelpItemList[0].ShowItem(m_showEffect, ShowCompleted);
        }
        /// <summary>
        /// Only the first Loaded event builds the layout; later rebuilds come from the resize
        /// timer.
        /// </summary>
        private void HelpBrowse_Loaded(object sender, RoutedEventArgs e)
        {
            if (!m_bInit)
            {
                m_bInit = true;
                CalculateItem();
            }
        }
        /// <summary>
        /// Called as each item finishes its effect: it starts the next item, and after the last one
        /// it caches the finished panels for the current XML path so CalculateItem can reattach
        /// them. A single-item list has index 0 here and caches nothing.
        /// </summary>
        void ShowCompleted(object sender, ShowCompleEventArgs e)
        {
            if (e.Item != null)
            {
                int index = m_HelpItemList.IndexOf(e.Item);
                if (index >= 0 && index < m_HelpInfoList.Count - 1)
                {
                    index++;
                    this.m_HelpItemList[index].ShowItem(m_showEffect, ShowCompleted);
                }
                else if (index > 0)
                {
                    // An item from an earlier LoadXML call finishing late must not be cached under
                    // the new path, so its path's cache flag is dropped instead.
                    if (m_helpXmlPath == e.Item.HelpXmlPath)
                    {
                        if (!m_HelpIsEndLoaded.ContainsKey(m_helpXmlPath))
                        {
                            // The stored count is the number of children at this moment, connector
                            // panels included; CalculateItem checks the cached list against it.
                            m_HelpIsEndLoaded.Add(m_helpXmlPath, mStackPanel.Children.Count);
                        }
                        if (!m_HelpChildPannel.ContainsKey(m_helpXmlPath))
                        {
                            List<StackPanel> childList = new List<StackPanel>();
                            foreach (var item in mStackPanel.Children)
                            {
                                // CalculateItem adds only StackPanels to mStackPanel, so row and
                                // connector panels are both kept.
                                childList.Add(item as StackPanel);
                            }
                            m_HelpChildPannel.Add(m_helpXmlPath, childList);
                        }
                    }
                    else
                    {
                        if (m_HelpIsEndLoaded.ContainsKey(e.Item.HelpXmlPath))
                        {
                            m_HelpIsEndLoaded.Remove(e.Item.HelpXmlPath);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Any size change discards the cached layouts and the shown panels, so the next
        /// CalculateItem builds fresh rows for the new width.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            m_HelpChildPannel.Clear();
            m_HelpIsEndLoaded.Clear();
            mStackPanel.Children.Clear();
            base.OnRenderSizeChanged(sizeInfo);
        }
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // Each arrange at a new size cancels a pending relayout so repeated resizing does not
            // rebuild on every step.
            if (m_Timer != null && m_size != new Size(mStackPanel.ActualWidth, mStackPanel.ActualHeight))
            {
                m_Timer.Stop();
            }
            Size size = base.ArrangeOverride(arrangeBounds);
            // The timer is created through the dispatcher, after this arrange pass, and m_size is
            // updated at once so the same size does not schedule it again. The initial Size.Empty
            // always differs, so the first arrange schedules a build too.
            if (m_size != new Size(mStackPanel.ActualWidth, mStackPanel.ActualHeight))
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (m_Timer != null)
                    {
                        m_Timer.Stop();
                    }
                    m_Timer = new DispatcherTimer();
                    m_Timer.Interval = TimeSpan.FromMilliseconds(90);
                    m_Timer.Tick += m_Timer_Tick;
                    m_Timer.Start();
                }));
                m_size = new Size(mStackPanel.ActualWidth, mStackPanel.ActualHeight);
            }
            return size;
        }

        /// <summary>
        /// Clearing m_HelpItemList makes CalculateItem create new HelpItem controls and replay the
        /// reveal; stopping the timer makes each resize rebuild only once.
        /// </summary>
        private void m_Timer_Tick(object sender, EventArgs e)
        {
            mStackPanel.Children.Clear();
            m_HelpItemList.Clear();
            CalculateItem();
            m_Timer.Stop();
        }

        ShowEffect m_showEffect = ShowEffect.ShowEffect_Fadeout;
        bool m_bInit = false;
        /// <summary>
        /// Set when new items are created and cleared once their reveal has started.
        /// </summary>
        bool m_bFlash = false;
        DispatcherTimer m_Timer;
        /// <summary>
        /// Loaded entry data, in display order; m_HelpItemList holds the controls for them at the
        /// same indexes.
        /// </summary>
        List<HelpInfo> m_HelpInfoList = new List<HelpInfo>();
        List<HelpItem> m_HelpItemList = new List<HelpItem>();
        System.Windows.Size m_size = System.Windows.Size.Empty;
        string m_helpXmlPath = string.Empty;
        /// <summary>
        /// Finished row and connector panels per XML path, filled by ShowCompleted and emptied on
        /// resize.
        /// </summary>
        Dictionary<string, List<StackPanel>> m_HelpChildPannel = new Dictionary<string, List<StackPanel>>();
        /// <summary>
        /// Per XML path, the number of mStackPanel children when the last item finished revealing.
        /// </summary>
        Dictionary<string, int> m_HelpIsEndLoaded = new Dictionary<string, int>();
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
