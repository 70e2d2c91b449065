/*
 * Builds the alarm report's class check boxes as servers report their classes, and remembers which
 * ones were checked. GetAllAlarmClass may be called once per server, from any thread. It sorts
 * each list, sends built-in classes to level groups and the rest to one group per machine code,
 * and skips ids that already have a box. Built-in classes are also recorded in the static map,
 * which every instance shares. The saved selection is read lazily on the first call and decides
 * the initial check state. SaveSelectedAlarmClass writes the current state back and refreshes it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using VCom.Windows;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using WelneTro.Utility.MultiLanguage;

namespace WelneTro.Reporting.Reports
{
    /// <summary>
    /// Wizard page of the alarm report that chooses alarm classes: the built-in classes by level,
    /// shared by all servers, and each server's own classes. The checked classes are kept in
    /// Cache\&lt;workstation&gt;\Report\Alarm\SelectedAlarmClass.xml and checked again next time.
    /// </summary>
    public class AlarmClassChoose : UserControl, IWizardContent
    {
        /// <summary>
        /// Built-in alarm classes: level to (class id to class).
        /// </summary>
        public static Dictionary<int, Dictionary<int, UiAlarmClass>> s_alarmClass = new Dictionary<int, Dictionary<int, UiAlarmClass>>();

        private StackPanel m_panel = new StackPanel();
        /// <summary>
        /// Saved class ids as strings; null until the first GetAllAlarmClass reads the file. An
        /// empty set means nothing was saved, so the isChecked argument decides instead.
        /// </summary>
        private HashSet<string> m_savedIds;

        public AlarmClassChoose()
        {
            CommCheckBox = new Dictionary<int, Dictionary<int, CheckBox>>();
            AlarmCondtionCheckBox = new Dictionary<string, Dictionary<int, CheckBox>>();
            Content = new ScrollViewer { Content = m_panel, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        }

        /// <summary>
        /// Boxes of the built-in classes: level to (class id to box).
        /// </summary>
        public Dictionary<int, Dictionary<int, CheckBox>> CommCheckBox { get; private set; }

        /// <summary>
        /// Boxes of the servers' own classes: machine code to (class id to box).
        /// </summary>
        public Dictionary<string, Dictionary<int, CheckBox>> AlarmCondtionCheckBox { get; private set; }

        public Uri IconPath { get; set; }

        public string WizardContentDescription { get; set; }

        public string WizardContentTitle { get; set; }

        public bool EnterPage(object initiator)
        {
            return true;
        }

        public bool ExitPage(object dataAccepter)
        {
            return true;
        }

        /// <summary>
        /// Adds a box for each class of the server that has none yet; a class is checked when it was
        /// checked last time, else when isChecked is true.
        /// </summary>
        public void GetAllAlarmClass(List<UiAlarmClass> alarmClasses, string machineCode, UiServerTcpCommunication communication, bool isChecked)
        {
            // Boxes and panels belong to the UI thread, so a call from another thread reruns
            // itself synchronously there and then returns.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(() => GetAllAlarmClass(alarmClasses, machineCode, communication, isChecked)));
                return;
            }
            if (alarmClasses == null)
            {
                return;
            }
            if (m_savedIds == null)
            {
                // The file is read once per instance, and later calls reuse the set. Empty entries
                // are dropped, so "3,,7" gives {3, 7} and an empty file text gives an empty set.
                m_savedIds = new HashSet<string>(ReadSelectedAlarmClass().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
            }
            // Within each group, boxes are appended in level order, then id order.
            foreach (UiAlarmClass alarmClass in alarmClasses.OrderBy(c => c.Level).ThenBy(c => c.Id))
            {
                Dictionary<int, CheckBox> boxes;
                string header;
                if (alarmClass.Inherent)
                {
                    Dictionary<int, UiAlarmClass> classes;
                    if (!s_alarmClass.TryGetValue(alarmClass.Level, out classes))
                    {
                        classes = new Dictionary<int, UiAlarmClass>();
                        s_alarmClass.Add(alarmClass.Level, classes);
                    }
                    // When a later server sends the same built-in level and id, it replaces the
                    // map entry, but no second box is made (see the check below).
                    classes[alarmClass.Id] = alarmClass;
                    if (!CommCheckBox.TryGetValue(alarmClass.Level, out boxes))
                    {
                        boxes = new Dictionary<int, CheckBox>();
                        CommCheckBox.Add(alarmClass.Level, boxes);
                    }
                    header = ((WelneTro.Common.AlarmLevel)alarmClass.Level).GetText();
                }
                else
                {
                    if (!AlarmCondtionCheckBox.TryGetValue(machineCode, out boxes))
                    {
                        boxes = new Dictionary<int, CheckBox>();
                        AlarmCondtionCheckBox.Add(machineCode, boxes);
                    }
                    // Without server info, the group is headed by the machine code.
                    header = communication != null && communication.ServerInfo != null ? communication.ServerInfo.ServerName : machineCode;
                }
                // An id that already has a box in this group is skipped. The first box and its
                // check state stay, so repeated calls for one server add nothing.
                if (boxes.ContainsKey(alarmClass.Id))
                {
                    continue;
                }
                CheckBox box = new CheckBox { Content = alarmClass.FullName, Margin = new Thickness(5), Tag = alarmClass.Id };
                // Ids are matched as strings across all groups. With "2,5" saved, class 5 starts
                // checked and class 3 unchecked whatever isChecked is. A server's own class with
                // id 5 would also start checked.
                box.IsChecked = m_savedIds.Count > 0 ? m_savedIds.Contains(alarmClass.Id.ToString()) : isChecked;
                boxes.Add(alarmClass.Id, box);
                GetGroupPanel(header).Children.Add(box);
            }
        }

        /// <summary>
        /// Groups are matched by header text, so two servers with the same name share one expander.
        /// </summary>
        private WrapPanel GetGroupPanel(string header)
        {
            foreach (Expander expander in m_panel.Children.OfType<Expander>())
            {
                if ((string)expander.Header == header)
                {
                    return (WrapPanel)expander.Content;
                }
            }
            Expander group = new Expander { Header = header, IsExpanded = true, Content = new WrapPanel() };
            m_panel.Children.Add(group);
            return (WrapPanel)group.Content;
        }

        private static string GetSelectedAlarmClassFolder()
        {
            return string.Format(@"{0}\{1}\Report\Alarm\",
                WelneTro.Services.UiServices.Path.CachePath, WelneTro.Services.UiServices.Path.WorkStationName);
        }

        private static string ReadSelectedAlarmClass()
        {
            string path = GetSelectedAlarmClassFolder() + "SelectedAlarmClass.xml";
            if (!File.Exists(path))
            {
                return string.Empty;
            }
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(path);
            // Only the text of the root's first child is read. A root with no children gives an
            // empty string.
            return doc.DocumentElement.FirstChild == null ? string.Empty : doc.DocumentElement.FirstChild.InnerText;
        }

        /// <summary>
        /// Writes the ids of all checked classes, comma-separated, as the first child of the root.
        /// </summary>
        public void SaveSelectedAlarmClass()
        {
            List<string> ids = new List<string>();
            // Ids from both dictionaries go into one list, and each id is written once. An id that
            // is checked in any group is saved, even if another box with that id is unchecked.
            foreach (Dictionary<int, CheckBox> boxes in CommCheckBox.Values.Concat(AlarmCondtionCheckBox.Values))
            {
                foreach (KeyValuePair<int, CheckBox> box in boxes)
                {
                    if (box.Value.IsChecked == true && !ids.Contains(box.Key.ToString()))
                    {
                        ids.Add(box.Key.ToString());
                    }
                }
            }
            string folder = GetSelectedAlarmClassFolder();
            Directory.CreateDirectory(folder);
            XmlDocument doc = new XmlDocument();
            // The file is rebuilt from scratch on every save, replacing the previous selection.
            doc.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\"?><classes><class></class></classes>");
            doc.DocumentElement.FirstChild.InnerText = string.Join(",", ids);
            doc.Save(folder + "SelectedAlarmClass.xml");
            // Boxes added later by this instance follow the new selection.
            m_savedIds = new HashSet<string>(ids);
        }
    }
}
