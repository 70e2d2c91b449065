/*
 * Wizard page that edits per-alarm-type settings shown in a data grid: a sound file and a colour
 * for each row. The grid reads from the static s_dicAlarmClassInfo, so every instance of the page
 * edits the same shared AlarmTypeInfo objects. The handlers apply a change to every selected row
 * when more than one row is selected. Otherwise the sound handlers change only the row whose
 * button raised the event. The file also declares an event-args type that carries an alarm event
 * record together with a cancel flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using VCom.Windows;
using VCom.Windows.SystemDialogControl;
using VCom.Windows.UiDataGridViewControl;



using System.Windows.Media;
using SyvoRo.Windows.Controls;
using WelneTro.UiObject;
using WelneTro.Alarm.AlarmEventsList.Utility;
using WelneTro.Alarm.AlarmEventsList.WizarUserControl;
using WelneTro.Utility.MultiLanguage;
namespace WelneTro.Alarm.AlarmEventsList.WizarUserControl
{
    /// <summary>
    /// IsCanceled starts from the constructor argument and can be set by handlers to tell the
    /// raiser to stop.
    /// </summary>
    public class AlarmEventRecordCancelableEventArgs : AlarmEventRecordEventArgs
    {
        public bool IsCanceled { get; set; }

        public AlarmEventRecordCancelableEventArgs(AlarmEventRecord alarmEventRecord, bool isCanceled)
            : base(alarmEventRecord)
        {
            IsCanceled = isCanceled;
        }
    }
}

namespace WelneTro.Alarm.AlarmEventsList
{
    /// <summary>
    /// Interaction logic for AlarmTypeColorSet.xaml
    /// </summary>
    public partial class AlarmTypeColorSet : UserControl,IWizardContent
    {
        public AlarmTypeColorSet()
        {
            InitializeComponent();
            // The grid is given the dictionary's Values view, so rows reflect the entries present
            // in the shared dictionary.
            this.xdgAllCardInfo.ItemsSource = s_dicAlarmClassInfo.Values;
        }
        /// <summary>
        /// Entering and leaving the page always succeed; the page has no validation step in the
        /// wizard.
        /// </summary>
        public bool EnterPage(object initiator)
        {
            return true;
        }
        public bool ExitPage(object dataAccepter)
        {
            return true;
        }
        public Uri IconPath { get; set; }
      
        public string WizardContentDescription { get; set; }
 
        public string WizardContentTitle { get; set; }
        #region "函数"
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            UiOpenFileDialog fileDialog = new UiOpenFileDialog();
            string soundFileName = "";
            fileDialog.Filter = "Wave Files(*.wav)|*.wav";
            // The selection is read inside the dialog callback, so it reflects the grid at the
            // time the user closes the dialog. An empty file name, as when nothing is picked,
            // leaves every sound file unchanged.
            fileDialog.ShowDialog((senderX, eX) =>
            {
                soundFileName = fileDialog.FileName;
                var vSelectedItems = xdgAllCardInfo.SelectedItems;
                AlarmTypeInfo vInfo;

                if (vSelectedItems.Count > 1)
                {
                    foreach (var it in vSelectedItems)
                    {
                        vInfo = it as AlarmTypeInfo;
                        if (!string.IsNullOrEmpty(soundFileName))
                        {
                            vInfo.SoundFile = soundFileName;
                        }
                    }
                }
                else
                {
                    // With one or zero rows selected, the target is the AlarmTypeInfo in the
                    // clicked button's Tag, which need not be the selected row.
                    Button vBtn = sender as Button;
                    if (vBtn != null)
                    {
                        vInfo = vBtn.Tag as AlarmTypeInfo;
                        if (vInfo != null)
                        {
                            if (!string.IsNullOrEmpty(soundFileName))
                            {
                                vInfo.SoundFile = soundFileName;                                
                            }
                        }
                    }
                }
            });            
        }   

        #endregion
        /// <summary>
        /// The event is static, so subscribers receive it from any instance, and the raising
        /// instance is passed as sender.
        /// </summary>
        public static event EventHandler<EventArgs> AlarmTypeChanged;

        public void OnAlarmTypeChanged(EventArgs e)
        {
            if (AlarmTypeChanged != null)
            {
                AlarmTypeChanged(this, e);
            }
        }

        #region "成员变量"

        /// <summary>
        /// Entries are keyed by an alarm type's Type combined with its AlarmTypeId; the colour
        /// handler rebuilds the key the same way to find them.
        /// </summary>
        public static Dictionary<string, AlarmTypeInfo> s_dicAlarmClassInfo = new Dictionary<string, AlarmTypeInfo>();       
        private List<UiNameObject> m_list = new List<UiNameObject>();
        #endregion

        private void img_SelectedColorChanged(object sender, SyvoRo.Windows.Controls.DialogEventArgs e)
        {
            SolidColorBrush color = e.SelectedColor;
            AlarmTypeInfo FindInfo;
            var vSelectedItems = xdgAllCardInfo.SelectedItems;
            ColorPickerControlView imgControl = null;


            // Only a multi-row selection is handled here; with one or zero rows selected the
            // handler does nothing.
            if (vSelectedItems.Count <= 1)
            {
                return;
            }
            foreach (var it in vSelectedItems)
            {
                AlarmTypeInfo cardconfigInfo = it as AlarmTypeInfo;

                // The lookup returns the shared dictionary entry, so setting its Color changes the
                // same object the grid shows.
                if (s_dicAlarmClassInfo.TryGetValue(cardconfigInfo.Type+cardconfigInfo.AlarmTypeId, out FindInfo))
                {
                    if (FindInfo != null)
                    {
                        FindInfo.Color = color;
                    }

                }


                if (it != null)
                {
                    // Rows scrolled out of view may have no container because of virtualization;
                    // dgr can then be null, and the cell lookup is skipped for such rows.
                    DataGridRow dgr = xdgAllCardInfo.ItemContainerGenerator.ContainerFromItem(it) as DataGridRow;
                    // The colour picker is the template part named img inside the row's second
                    // cell; each visible selected row gets the new colour so its picker matches
                    // the stored value.
                    imgControl = dgr == null ? null : (DataGridRowHelper.GetDataGridCells(dgr)[1].Template.FindName("img", DataGridRowHelper.GetDataGridCells(dgr)[1]) as ColorPickerControlView);
                    if (imgControl != null)
                    {
                        imgControl.CurrentColor = color;
                    }
                }
            }
        }

        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            var vSelectedItems = xdgAllCardInfo.SelectedItems;
            AlarmTypeInfo vInfo;

            if (vSelectedItems.Count > 1)
            {
                foreach (var it in vSelectedItems)
                {
                    vInfo = it as AlarmTypeInfo;
                    // Clearing stores the localized "not chosen" text as the sound file rather
                    // than an empty string, so the cell shows that label.
                    vInfo.SoundFile = MultiLanguageHelper.GetMultiLanguage("AlarmEventsList.Color.NotChooice");
                }
            }
            else
            {
                Button vBtn = sender as Button;
                if (vBtn != null)
                {
                    vInfo = vBtn.Tag as AlarmTypeInfo;
                    if (vInfo != null)
                    {
                        vInfo.SoundFile = MultiLanguageHelper.GetMultiLanguage("AlarmEventsList.Color.NotChooice");
                    }
                }
            }
        }
    }
}
