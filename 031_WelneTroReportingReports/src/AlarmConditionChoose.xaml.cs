/*
 * Lets the user pick a begin/end time range and a set of alarm statuses for an alarm report, shown
 * as a wizard page. The constructor first loads the saved selection (a comma-terminated ID list
 * such as "1,3,") from the workstation cache into CustomCheckID, and only then builds one checkbox
 * per status from the configuration XML, so the boxes can be ticked from that list. Each click
 * adds its ID to CustomCheckID or removes it. The list stays in memory until SaveAlarmInfo writes
 * it back to the cache file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using VCom.Windows;
using System.Xml;
using WelneTro.Utility.MultiLanguage;
using VCom.Windows.Controls.DateTimePicker;
using WelneTro.Tree;
using System.IO;
using WelneTro.Services;
using System.Data;
using System.Drawing.Printing;
using Stimulsoft.Report;
using Stimulsoft.Report.Components;
using Stimulsoft.Report.Dictionary;
using Stimulsoft.Base.Drawing;
using WelneTro.Common;
namespace WelneTro.Reporting.Reports
{
    /// <summary>
    /// Interaction logic for AlarmConditionChoose.xaml
    /// </summary>
    public partial class AlarmConditionChoose : UserControl, IWizardContent
    {
        /// <summary>
        /// Column list held as a dependency property; its default is null, so readers must allow
        /// for no list.
        /// </summary>
        public static readonly DependencyProperty OrderColumnsProperty = DependencyProperty.Register(
"OrderColumns", typeof(List<string>), typeof(AlarmConditionChoose), new UIPropertyMetadata(null)
        );
        /// <summary>
        /// Dependency property whose default is the empty string.
        /// </summary>
        public static readonly DependencyProperty ParentContainerClassNameProperty = DependencyProperty.Register(
            "ParentContainerClassName", typeof(string), typeof(AlarmConditionChoose), new UIPropertyMetadata("")
        );

        public List<string> OrderColumns
        {
            get
            {
                return (List<string>)GetValue(OrderColumnsProperty);
            }
            set
            {
                SetValue(OrderColumnsProperty, value);
            }
        }
        public string ParentContainerClassName
        {
            get { return (string)GetValue(ParentContainerClassNameProperty); }
            set { SetValue(ParentContainerClassNameProperty, value); }
        }
        /// <summary>
        /// These formats reach the date pickers only inside the constructor; changing the
        /// properties afterwards only stores the new string.
        /// </summary>
        private string m_EndTimeDateFormat = "yyyy-MM-dd HH:mm:ss";
        private string m_BeginTimeDateFormat = "yyyy-MM-dd HH:mm:ss";
        public string EndTimeDateFormat
        {
            get { return m_EndTimeDateFormat; }
            set { m_EndTimeDateFormat = value; }
        }
        public string BeginTimeDateFormat
        {
            get { return m_BeginTimeDateFormat; }
            set { m_BeginTimeDateFormat = value; }
        }

        public DataSet dsReport = new DataSet();

        public AlarmConditionChoose()
        {
            InitializeComponent();
            LoadCustomXmlInfo("AlarmStatusCustom.xml");
            LoadXmlInfo("AlarmStatus.xml", expanderStatus);
            // Default range is the whole current day, from 00:00:00 to 23:59:59.
            beginTime.EditingDateTime = DateTime.Now.Date;
            endTime.EditingDateTime = DateTime.Now.Date.AddDays(1).AddSeconds(-1);
            // The fields still hold their initial values here, so the pickers get the default
            // format.
            beginTime.DateTimeFormat = BeginTimeDateFormat;
            endTime.DateTimeFormat = EndTimeDateFormat;
        }

        #region IWizardContent 成员

        /// <summary>
        /// Returns true unconditionally, so entering this page is never refused.
        /// </summary>
        public bool EnterPage(object initiator)
        {
            return true;
        }

        /// <summary>
        /// Returns true unconditionally; no validation of the chosen range or statuses happens on
        /// leaving.
        /// </summary>
        public bool ExitPage(object dataAccepter)
        {
            return true;
        }

        public Uri IconPath{get;set;}
        public string WizardContentDescription{get;set;}
        public string WizardContentTitle { get; set; }
        public string CustomCheckID
        {
            get;
            set;
        }

        /// <summary>
        /// Built in LoadXmlInfo by appending each status value followed by a comma.
        /// </summary>
        private string AllAlarmID
        {
            get;
            set;
        }
        #endregion

        public string BeginTime
        {
            get
            {
                // Uses DateTime.ToString() with the current culture, not the picker's
                // DateTimeFormat, so the text depends on the machine's regional settings.
                return beginTime.EditingDateTime.ToString();
            }
        }

        public string EndTime
        {
            get
            {
                return endTime.EditingDateTime.ToString();
            }
        }

        /// <summary>
        /// 加载xml信息
        /// </summary>
        /// <param name="xmlName"></param>
        /// <param name="expander"></param>
        private void LoadXmlInfo(string xmlName, Expander expander)
        {
            // Status definitions come from WorkStationConfigPath\ReportManage\Alarm\; if the file
            // is missing, the expander keeps its existing content and no checkbox is created.
            string path = WelneTro.Services.UiServices.Path.WorkStationConfigPath + @"\ReportManage\Alarm\" + xmlName;
            if (!File.Exists(path))
            {
                return;
            }
            XmlDocument doc = new XmlDocument();
            // A null resolver stops the loader from fetching external DTDs or entities referenced
            // by the file.
            doc.XmlResolver = null;
            doc.Load(path);
            XmlElement documentElement = doc.DocumentElement;
            StackPanel sp = new StackPanel();
            sp.Margin = new System.Windows.Thickness(5,10,5,2);
            // The expander holds a vertical stack of horizontal rows, and checkboxes are appended
            // to the current row.
            StackPanel rows = new StackPanel();
            expander.Content = rows;
            rows.Children.Add(sp);
            sp.Orientation = Orientation.Horizontal;
            CheckBox cb;
            string id = ReadAlarmInfoCustomInfo();
            foreach (XmlNode xmlNode in documentElement.ChildNodes)
            {
                cb = new CheckBox();
                cb.Width = 100;
                cb.Height = 25;
                cb.Click += new RoutedEventHandler(cb_Checked);
                cb.IsChecked = id.Contains(xmlNode.Attributes["value"].Value) ? true : false;
                cb.Tag = xmlNode.Attributes["value"].Value;
                sp.Children.Add(cb);
                // Each status node must carry a "value" attribute and "Name" and "Tag" child
                // elements, or the indexers here return null and the access throws.
                cb.Content = xmlNode["Name"].InnerText.GetMultiLanguage();
                AllAlarmID += xmlNode.Attributes["value"].Value + ",";
                // The final ticked state is exact membership of the value in CustomCheckID.
                // Example: with "1,3,", value "3" is ticked and "13" is not. A null list leaves
                // the box unticked.
                if (CustomCheckID != null)
                {
                    if (ContainsAlarmValue(CustomCheckID, xmlNode.Attributes["value"].Value))
                    {
                        cb.IsChecked = true;
                    }
                    else
                    {
                        cb.IsChecked = false;
                    }
                }
                else
                {
                    cb.IsChecked = false;
                }
                // A "BR" tag ends the current row after this checkbox. For example, five statuses
                // with BR on the second give rows of two and three.
                if (xmlNode["Tag"].InnerText == "BR")
                {
                    sp = new StackPanel();
                    sp.Margin = new System.Windows.Thickness(5,10,5,2);
                    sp.Orientation = Orientation.Horizontal;
                    rows.Children.Add(sp);
               }
            }
        }
       

        /// <summary>
        /// 将checkbox选中状态同步到自定义ID
        /// </summary>
        private void cb_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            string cbvalue = cb.Tag.ToString();
            // An indeterminate (null) IsChecked matches neither branch and leaves the list
            // unchanged.
            if (cb.IsChecked == true)
            {
                if (!ContainsAlarmValue(CustomCheckID, cbvalue))
                {
                    // Appending keeps the trailing-comma form. Example: "1,3," with 5 checked
                    // becomes "1,3,5,".
                    CustomCheckID = CustomCheckID + cbvalue + ",";
                } 
            }
            else
            {
                if (cb.IsChecked == false)
                {
                    if (ContainsAlarmValue(CustomCheckID, cbvalue))
                    {

                        // Rebuilds the list without the value or empty pieces. Example: "1,3,5,"
                        // unchecking 3 splits to 1,3,5,"" and becomes "1,5,"; repeated copies of 3
                        // are all removed.
                        CustomCheckID = string.Join("", CustomCheckID.Split(',')
                            .Where(s => s != "" && s != cbvalue).Select(s => s + ",").ToArray());
                    }
                }
            }
        }

        private static bool ContainsAlarmValue(string list, string value)
        {
            // Compares whole comma-separated tokens, so "1" does not match "11". A null list
            // throws.
            return list.Split(',').Contains(value);
        }

        private void LoadCustomXmlInfo(string xmlName)
        {
            // The user's selection is kept per workstation under
            // CachePath\WorkStationName\Report\Alarm\.
            string dir = string.Format(@"{0}\{1}\Report\Alarm\",
               WelneTro.Services.UiServices.Path.CachePath, WelneTro.Services.UiServices.Path.WorkStationName);
            string path = dir + xmlName;
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            if (!File.Exists(path))
            {
                // On first use a file with an empty condition element is written, and the
                // selection starts empty.
                CreateSelectedAlarmStatusXml(path, doc);
                CustomCheckID = "";
                return;
            }
            doc.Load(path);
            // The selection is the text of the root's first child; an element without text yields
            // "".
            CustomCheckID = doc.DocumentElement.FirstChild.InnerText;
        }

        private  void CreateSelectedAlarmStatusXml(string path, XmlDocument document)
        {
           // Produces a skeleton with a conditions root and one empty condition child, which is
           // the shape that the load and update steps read and write.
           document.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\"?><conditions></conditions>");
           XmlElement DocumentElement = document.CreateElement("condition");
           document.DocumentElement.AppendChild(DocumentElement);
           document.Save(path);
        }

        /// <summary>
        /// 更新报警类型用户自定义XML文件
        /// </summary>
        /// <param name="xmlName"></param>
        private void UpdateXmlInfo(string xmlName)
        {
            string dir = string.Format(@"{0}\{1}\Report\Alarm\",
                         WelneTro.Services.UiServices.Path.CachePath, WelneTro.Services.UiServices.Path.WorkStationName);
            string path = dir + xmlName;
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            if (!File.Exists(path))
            {
                CreateSelectedAlarmStatusXml(path, doc);
                // The new file's condition element receives the current list, so a first save
                // works even when no cache file exists.
                doc.DocumentElement.FirstChild.InnerText = CustomCheckID;
            }
            else
            {
                doc.Load(path);
                doc.DocumentElement.FirstChild.InnerText = CustomCheckID;
            }
            doc.Save(path);

        }

        /// <summary>
        /// This is the only public path that persists the checkbox selection; without calling it,
        /// clicks are lost when the control goes away.
        /// </summary>
        public void SaveAlarmInfo()
        {
            UpdateXmlInfo("AlarmStatusCustom.xml");
        }

        private string ReadAlarmInfoCustomInfo()
        {
            // Reads a different cache file than the one kept in CustomCheckID, and returns an
            // empty string when that file does not exist.
            string dir = string.Format(@"{0}\{1}\Report\Alarm\SelectedAlarmClass.xml",
                         WelneTro.Services.UiServices.Path.CachePath, WelneTro.Services.UiServices.Path.WorkStationName);
            if (!File.Exists(dir))
            {
                return string.Empty;
            }
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(dir);
            return doc.DocumentElement.FirstChild.InnerText;
        }
        private void beginTime_TextChanged(object sender, RoutedPropertyChangedEventArgs<string> e)
        {

        }

        private void endTime_TextChanged(object sender, RoutedPropertyChangedEventArgs<string> e)
        {

        }
    }
}
