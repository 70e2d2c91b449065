/*
 * Shows the cached per-alarm-type customizations in a grouped grid and lets the user change their
 * color and sound file for one row or for many at once. The static s_dicAlaramCustom cache is
 * shared by every instance: the constructor flattens its inner dictionaries into one grouped view,
 * and the color handler writes back into it using MechineCode and a key built from Type and
 * AlarmTypeId. The sound handlers instead change the AlarmTypeInfo objects taken from the grid's
 * selection or from a button's Tag. The selection handler tracks the last selected row in
 * m_typeInfo, which the color handler checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using SyvoRo.Windows.Controls;
using WelneTro.Alarm.AlarmEventsList.Utility;
using WelneTro.Utility.MultiLanguage;
using WelneTro.Utility.SoundManage;
using VCom.Windows;
using VCom.Windows.UiDataGridViewControl;

namespace WelneTro.Alarm.AlarmEventsList
{
    /// <summary>
    /// AlarmCustomType.xaml 的交互逻辑
    /// </summary>
    public partial class AlarmCustomType : UserControl, IWizardContent
    {
        /// <summary>
        /// 缓存修改颜色记录,Key:服务器地址,Value:AlarmTypeInfos
        /// </summary>
        public static Dictionary<string, Dictionary<string, AlarmTypeInfo>> s_dicAlaramCustom = new Dictionary<string, Dictionary<string, AlarmTypeInfo>>();
        /// <summary>
        /// Holds the last non-null row selected in the grid; it starts as an empty AlarmTypeInfo,
        /// so the color handler's null check passes even before any selection.
        /// </summary>
        private AlarmTypeInfo m_typeInfo = new AlarmTypeInfo();

        public AlarmCustomType()
        {
            this.InitializeComponent();          
            // Shows the placeholder text instead of the grid panel when nothing is cached; the
            // cache is read only here, at construction.
            if (s_dicAlaramCustom.Count == 0)
            {
                txtNoCustomAlarm.Visibility = Visibility.Visible;
                svCustomInfo.Visibility = Visibility.Collapsed;
            }
            else
            {
                txtNoCustomAlarm.Visibility = Visibility.Collapsed;
                svCustomInfo.Visibility = Visibility.Visible;
            }
            // Flattens the two-level cache into one list per outer key and then into a single
            // observable collection, so rows from all outer keys appear together.
            List<List<AlarmTypeInfo>> lstlstAlarmTypeInfo = s_dicAlaramCustom.Values.Select<Dictionary<string, AlarmTypeInfo>, List<AlarmTypeInfo>>(alarmTypeInfo => alarmTypeInfo.Values.ToList()).ToList();
            var soures = new System.Collections.ObjectModel.ObservableCollection<AlarmTypeInfo>();
            foreach (var lstAlarmTypeInfo in lstlstAlarmTypeInfo)
            {
                foreach (var alarmTypeInfo in lstAlarmTypeInfo)
                {
                    soures.Add(alarmTypeInfo);
                }
            }
            // With an empty cache the grid gets no ItemsSource at all.
            if (s_dicAlaramCustom.Values.Count > 0)
            {
                var first = s_dicAlaramCustom.Values.First();
                var dc = new CollectionViewSource { Source = soures };
                // Rows are grouped first by ServerAddress and then by Level within each server
                // group; the order of these two adds sets the nesting.
                dc.GroupDescriptions.Add(new PropertyGroupDescription("ServerAddress"));
                dc.GroupDescriptions.Add(new PropertyGroupDescription("Level"));
                this.xdgAllCardInfo.ItemsSource = dc.View;
                // Leaves no row selected when the view first appears.
                this.xdgAllCardInfo.SelectedIndex = -1;
            }
        }
        /// <summary>
        /// Static, so a handler subscribed here hears changes raised by any instance, with that
        /// instance as sender.
        /// </summary>
        public static event EventHandler<EventArgs> AlarmCustomChanged;
        public void OnAlarmCustomChange(EventArgs e)
        {
            if (AlarmCustomChanged != null)
                AlarmCustomChanged(this, e);
        }


        /// <summary>
        /// Applies the picked brush to the color picker named img in the second cell of each
        /// selected row, and to the matching cached entry; only selections of more than one row are
        /// handled here.
        /// </summary>
        private void img_SelectedColorChanged(object sender, DialogEventArgs e)
        {
            SolidColorBrush brush = e.SelectedColor;
            var srcSelects = this.xdgAllCardInfo.SelectedItems;
            ColorPickerControlView img = null;

            if (srcSelects.Count > 1)
            {
                foreach (var item in srcSelects)
                {
                    if (item != null)
                    {
                        // A row the grid has not realized has no container, so its picker is
                        // skipped while its cached entry is still updated.
                        var dr = this.xdgAllCardInfo.ItemContainerGenerator.ContainerFromItem(item) as DataGridRow;
                        img = dr == null ? null : DataGridRowHelper.GetDataGridCells(dr)[1].Template.FindName("img", DataGridRowHelper.GetDataGridCells(dr)[1]) as ColorPickerControlView;

                        if (img != null)
                            img.CurrentColor = brush;
                    }

                    // A null item ends the loop, leaving any later selected items unchanged.
                    if (item == null)
                        break;
                    AlarmTypeInfo alarmTypeInfo = item as AlarmTypeInfo;
                    AlarmTypeInfo alarm;
                    // The outer indexer throws KeyNotFoundException if MechineCode is not a cache
                    // key; the inner key concatenates Type and AlarmTypeId, so "A" and 5 give
                    // "A5".
                    if (s_dicAlaramCustom[alarmTypeInfo.MechineCode].TryGetValue(String.Concat(alarmTypeInfo.Type, alarmTypeInfo.AlarmTypeId), out alarm))
                        if (alarm != null && m_typeInfo != null)
                            alarm.Color = brush;
                }
            }


      }
        private void xdgAllCardInfo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection is ignored, so m_typeInfo keeps the previously selected row.
            if (this.xdgAllCardInfo.SelectedItem != null)
            {
                m_typeInfo = this.xdgAllCardInfo.SelectedItem as AlarmTypeInfo;
            }
        }

        /// <summary>
        /// Lets the user pick a .wav file and sets its path as SoundFile on every selected row when
        /// more than one is selected, otherwise on the row held in the clicked button's Tag.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {

            VCom.Windows.SystemDialogControl.UiOpenFileDialog fileDialog = new VCom.Windows.SystemDialogControl.UiOpenFileDialog();
            string soundFileName = "";
            fileDialog.Filter = "Wave Files(*.wav)|*.wav";
            // The assignments run in this callback, after the dialog window changes state, not
            // when ShowDialog returns; an empty FileName leaves every SoundFile unchanged.
            fileDialog.ShowDialog(delegate(object senderX, UiWindowStateChangedEventArgs eX)
            {
                soundFileName = fileDialog.FileName;

                var srcSelects = this.xdgAllCardInfo.SelectedItems;
                if (srcSelects.Count > 1)
                {
                    foreach (var item in srcSelects)
                    {
                        var alarm = item as AlarmTypeInfo;
                        if (!string.IsNullOrEmpty(soundFileName))
                            alarm.SoundFile = soundFileName;
                    }
                }
                else
                {
                    Button btnPing = sender as Button;
                    if (btnPing != null)
                    {
                        var alarmInfo = btnPing.Tag as AlarmTypeInfo;
                        if (alarmInfo != null && !string.IsNullOrEmpty(soundFileName))
                            alarmInfo.SoundFile = soundFileName;
                    }
                }           
            }, false, false);
        }

        /// <summary>
        /// Sets SoundFile to the localized text looked up by the key shown: on every selected row
        /// when more than one is selected, otherwise on the row in the clicked button's Tag.
        /// </summary>
        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            var srcSelects = this.xdgAllCardInfo.SelectedItems;
            if (srcSelects.Count > 1)
            {
                foreach (var item in srcSelects)
                {
                    var alarm = item as AlarmTypeInfo;
                    alarm.SoundFile = MultiLanguageHelper.GetMultiLanguage("AlarmEventsList.Color.NotChooice");
                }
            }
            else
            {
                Button btnPing = sender as Button;
                if (btnPing != null)
                {
                    var alarmInfo = btnPing.Tag as AlarmTypeInfo;
                    if (alarmInfo != null)
                        alarmInfo.SoundFile = MultiLanguageHelper.GetMultiLanguage("AlarmEventsList.Color.NotChooice");
                }
            }       
        }


        #region IWizardContent 成员

        /// <summary>
        /// Always lets the wizard show this page; ExitPage likewise always lets it leave, with no
        /// checks.
        /// </summary>
        public bool EnterPage(object initiator)
        {
            return true;
        }

        public bool ExitPage(object dataAccepter)
        {
            return true;
        }

        public Uri IconPath
        {
            get;
            set;
        }

        public string WizardContentDescription
        {
            get;
            set;
        }

        public string WizardContentTitle
        {
            get;
            set;
        }

        #endregion
    }
}
