/*
 * Edits the alarm-type settings shown in the grid xdgAllCardInfo: colour, sound file, play count
 * and whether each type is shown. SetCardCashResultList installs the collection and binds the grid
 * to it. The row controls write straight into the bound AlarmTypeInfo items, and
 * GetCardCashResultList reads them back as a dictionary. For the sound and play-count controls,
 * several selected rows all receive the change, while one or no selected row updates only the item
 * in the control's Tag. The colour handler acts only when several rows are selected. Both wizard
 * page callbacks return true without checks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using VCom.Windows;
using VCom.Windows.SystemDialogControl;
using VCom.Windows.UiDataGridViewControl;
using SyvoRo.Windows.Controls;
using WelneTro.Utility.MultiLanguage;

namespace WelneTro.Alarm.AlarmEventsList
{
    /// <summary>
    /// 报警组件，包括报警类型下拉框，报警颜色设置
    /// </summary>
    public partial class CashCardResultColorSet : UserControl, IWizardContent
    {
        public CashCardResultColorSet()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 模块报警类型的集合
        /// </summary>
        private ObservableCollection<AlarmTypeInfo> CardCashResultList = new System.Collections.ObjectModel.ObservableCollection<AlarmTypeInfo>();

        /// <summary>
        /// 设置模块的报警类型
        /// </summary>
        /// <param name="lst">报警类型</param>
        public void SetCardCashResultList(ObservableCollection<AlarmTypeInfo> lst)
        {
            // The caller's collection object itself is kept, not a copy, so edits made through the
            // grid change the caller's items and later GetCardCashResultList calls see them.
            CardCashResultList = lst;
            xdgAllCardInfo.ItemsSource = CardCashResultList;
        }

        /// <summary>
        /// 报警类型的集合，格式: 类型类型标记+Id为键，AlarmTypeInfo实体为值的字典
        /// </summary>
        public Dictionary<string, AlarmTypeInfo> GetCardCashResultList()
        {
            // A new dictionary is built on each call from the current items; the AlarmTypeInfo
            // objects are shared with the grid, not copied.
            Dictionary<string, AlarmTypeInfo> lstreturn = new Dictionary<string, AlarmTypeInfo>();
            string ikey = "";
            foreach (AlarmTypeInfo atitem in CardCashResultList)
            {
                // The key joins Type and AlarmTypeId as text, e.g. a Type of "A" with id 7 gives
                // "A7".
                ikey = atitem.Type + atitem.AlarmTypeId;
                // When two items give the same key, the first one in list order is kept and the
                // later ones are skipped.
                if (!lstreturn.ContainsKey(ikey))
                {
                    lstreturn.Add(ikey, atitem);
                }
            }
            return lstreturn;
        }

        /// <summary>
        /// 根据选择的颜色触发报警等级改变事件
        /// </summary>
        /// <param name="e">传递事件级别</param>
        public void OnAlarmTypeChanged(EventArgs e)
        {
            // Raises the static AlarmLevelChanged with this control as sender; with no subscriber
            // nothing happens.
            if (AlarmLevelChanged != null)
            {
                AlarmLevelChanged(this, e);
            }
        }
        /// <summary>
        /// 颜色选择改变事件定义与操作
        /// </summary>
        public static event EventHandler<EventArgs> AlarmLevelChanged;

        /// <summary>
        /// 报警类型后面颜色选择下拉按钮选择颜色
        /// </summary>
        /// <param name="sender">传递事件参数</param>
        /// <param name="e">传递事件参数</param>
        private void img_SelectedColorChanged(object sender, DialogEventArgs e)
        {
            SolidColorBrush efi = e.SelectedColor;
            ColorPickerControlView img = null;
            System.Collections.IList SelectedItems;

            // The selection is read at the moment the picker reports a colour.
            SelectedItems = xdgAllCardInfo.SelectedItems;
            //若果选择数量小于或等于1则按原有方式执行

            if (SelectedItems.Count <= 1)
            {
                // With zero or one row selected the handler returns without changing any data.
                return;
            }

            foreach (object row in SelectedItems)
            {
                if (row != null)
                {
                    // ContainerFromItem gives null for rows whose container has not been
                    // generated, such as virtualised rows scrolled out of view; those rows still
                    // get the new colour on their data item below.
                    DataGridRow dgr = xdgAllCardInfo.ItemContainerGenerator.ContainerFromItem(row) as DataGridRow;
                    // The picker is looked up by the name "img" inside the template of the row's
                    // second cell (index 1), so this depends on the column order and the
                    // template's element name in the XAML.
                    img = dgr == null ? null : DataGridRowHelper.GetDataGridCells(dgr)[1].Template.FindName("img", DataGridRowHelper.GetDataGridCells(dgr)[1])as ColorPickerControlView;
                    if (img != null)
                    {
                        img.CurrentColor = efi;
                    }
                }

                // Setting Color on the item is what GetCardCashResultList later returns; updating
                // the picker above only changes what the row displays.
                AlarmTypeInfo objData = row as AlarmTypeInfo;
                if (objData != null)
                {
                    objData.Color = efi;
                }
            }
        }

    private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The dialog is limited to .wav files, and the choice is applied inside the callback
            // passed to ShowDialog.
            UiOpenFileDialog fileDialog = new VCom.Windows.SystemDialogControl.UiOpenFileDialog();
            String SoundFileName = "";
            System.Collections.IList SelectedItems;
            fileDialog.Filter = "Wave Files(*.wav)|*.wav";
            // The callback runs when the dialog window's state changes; an empty FileName is
            // ignored.
            fileDialog.ShowDialog(new EventHandler<UiWindowStateChangedEventArgs>((object senderX, UiWindowStateChangedEventArgs eX) =>
            {
                SoundFileName = fileDialog.FileName;

                // The selection is read when the callback runs, not when the button was clicked.
                SelectedItems = xdgAllCardInfo.SelectedItems;
                //若果选择数量小于或等于1则按原有方式执行

                if (SelectedItems.Count > 1)
                {
                    foreach (object objData in SelectedItems)
                    {
                        AlarmTypeInfo objDataL = objData as AlarmTypeInfo;
                        if (!string.IsNullOrEmpty(SoundFileName))
                        {
                            objDataL.SoundFile = SoundFileName;
                        }
                    }
                }
                else
                {
                    // sender is the clicked button captured from the outer handler; its Tag holds
                    // the row's AlarmTypeInfo.
                    Button buttton = sender as Button;
                    if (buttton != null)
                    {
                        AlarmTypeInfo objData = buttton.Tag as AlarmTypeInfo;
                        if (objData != null)
                        {
                            if (!string.IsNullOrEmpty(SoundFileName))
                            {
                                objData.SoundFile = SoundFileName;
                            }
                        }
                    }
                }
            }), false, false);
        }

        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            System.Collections.IList SelectedItems;
            SelectedItems = xdgAllCardInfo.SelectedItems;
            //若果选择数量小于或等于1则按原有方式执行

            if (SelectedItems.Count > 1)
            {
                foreach (object objData in SelectedItems)
                {
                    AlarmTypeInfo objDataL = objData as AlarmTypeInfo;
                    // Clearing stores the localised "not chosen" text in SoundFile rather than an
                    // empty string, so anything reading SoundFile sees that text for a cleared
                    // sound.
                    objDataL.SoundFile = MultiLanguageHelper.GetMultiLanguage("AlarmEventsList.Color.NotChooice");
                }
            }
            else
            {
                Button buttton = sender as Button;
                if (buttton != null)
                {
                    AlarmTypeInfo objData = buttton.Tag as AlarmTypeInfo;
                    if (objData != null)
                    {
                        objData.SoundFile = MultiLanguageHelper.GetMultiLanguage("AlarmEventsList.Color.NotChooice");
                    }
                }
            }
        }

        /// <summary>
        /// 播放次数数值改变事件
        /// </summary>
        /// <param name="sender">传递事件参数</param>
        /// <param name="e">传递事件参数</param>
        private void txtPlayerCount_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Empty text, for example while the box is being cleared, leaves PlayCount unchanged.
            if (string.IsNullOrEmpty((sender as TextBox).Text))
            {
                return;
            }
            int value;
            // Text that is not a whole number within Int32 range, e.g. "99999999999", is ignored
            // as well.
            if (!int.TryParse((sender as TextBox).Text, out value))
            {
                return;
            }
            System.Collections.IList SelectedItems;
            SelectedItems = xdgAllCardInfo.SelectedItems;
            //若果选择数量小于或等于1则按原有方式执行
            if (SelectedItems.Count > 1)
            {
                // With several rows selected, the number typed in one row's box goes to every
                // selected item, e.g. typing 3 sets PlayCount to 3 on all of them.
                foreach (object objData in SelectedItems)
                {
                    AlarmTypeInfo objDataL = objData as AlarmTypeInfo;
                    objDataL.PlayCount = Convert.ToInt32(value);
                }
            }
            else
            {
                TextBox txtBox = sender as TextBox;
                if (txtBox != null)
                {
                    AlarmTypeInfo objData = txtBox.Tag as AlarmTypeInfo;
                    if (objData != null)
                    {
                        objData.PlayCount = value;
                    }
                }
            }
        }

        /// <summary>
        /// Lets through only top-row digits, keypad digits and Backspace; every other key,
        /// including Delete, Tab and the arrow keys, is marked handled and does not reach the box.
        /// </summary>
        private void txtBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key < Key.D0 || e.Key > Key.D9)
            {
                if (e.Key < Key.NumPad0 || e.Key > Key.NumPad9)
                {
                    if (e.Key == Key.Back)
                    {
                        return;
                    }
                    else
                    {
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// 是否显示改变事件
        /// </summary>
        /// <param name="sender">传递事件参数</param>
        /// <param name="e">传递事件参数</param>
        private void cbIsShow_Click(object sender, RoutedEventArgs e)
        {
            // Copies the box's checked state into IsShow of the item in its Tag; only that one
            // item changes, even when several rows are selected.
            CheckBox cb = sender as CheckBox;
            if (cb != null && cb.Tag != null)
            {
                AlarmTypeInfo obj = cb.Tag as AlarmTypeInfo;
                if (obj != null)
                {
                    obj.IsShow = cb.IsChecked.Value;
                }
            }
        }



        #region IWizardContent 成员

        /// <summary>
        /// Both page callbacks return true and do no other work.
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
