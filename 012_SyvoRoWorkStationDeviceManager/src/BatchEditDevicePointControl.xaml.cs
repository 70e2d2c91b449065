/*
 * Shows, in a popup grid, the device points that sit under one tree object, lets the user edit
 * them several rows at a time, and writes each changed point back to the server. The constructor
 * first asks the top-level server for every alarm condition, and only when that reply has finished
 * does it request the object's device points, so each row's alarm text can be built from the
 * filled dictionary. Grid handlers share the last clicked column, the copied row and a
 * deferred-commit timer. An edit, a paste or the alarm dialog is applied to every selected row.
 * The batch button then walks the rows one per call through m_Index and only moves to the next row
 * when the current one has failed locally or the server has answered. A second button loads the
 * object, asks for matching object keys and opens a device picker that hands the rows to an import
 * window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Collections.ObjectModel;
using WelneTro.UiObject;
using WelneTro.Common;
using WelneTro.UiMessage;
using WelneTro.Utility.MultiLanguage;
using WelneTro.Tree;
using System.Reflection;
using System.ComponentModel;
using VCom.Windows.Controls.Editor;
using System.Windows.Threading;
using VCom.Windows.UiDataGridViewControl;
using VCom.Windows;
using WelneTro.MessageCommonStruct;
using VCom.Windows.Dialog;
using WelneTro.UiMessageCommonStruct;
using System.Linq.Expressions;

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// 批量修改测控点控件
    /// </summary>
    public partial class BatchEditDevicePointControl : BasePopupDialog
    {
        #region Constants

        /// <summary>
        /// Message codes put into the head of each UiMessageBag; each request below uses one of
        /// them, and the reply arrives through the callback given to SendMessageBag.
        /// </summary>
        private const UInt32 MessageGetObjectInfo = 7;
        private const UInt32 MessageGetSubObjects = 9;
        private const UInt32 MessageGetClassObjects = 12;
        private const UInt32 MessageChangeObject = 13;
        private const UInt32 MessageFindObjectKey = 131099;

        /// <summary>
        /// Class ids used to pick the point subtype in switches, to test attributes and to filter
        /// the device picker; the numeric values of the three point classes match the keys 20, 21
        /// and 22 of the read-only table.
        /// </summary>
        private const UiClassID HostClassId = (UiClassID)0;
        private const UiClassID DevicePointClassId = (UiClassID)14;
        private const UiClassID DigitalPointClassId = (UiClassID)20;
        private const UiClassID AnalogPointClassId = (UiClassID)21;
        private const UiClassID NumericPointClassId = (UiClassID)22;
        private const UiClassID AlarmConditionClassId = (UiClassID)763;

        /// <summary>
        /// Attribute ids tested, added or removed under DevicePointClassId: points with the first
        /// are left out of the grid, the second maps to the IsDisplay column, and the third blocks
        /// pasting into PointIndex.
        /// </summary>
        private const Int32 DynamicChangePropertyAttribute = 117481473;
        private const Int32 DisplayedAttribute = 117481474;
        private const Int32 NoModifiedIndexAttribute = 117481476;

        #endregion

        #region Private member

        /// <summary>
        /// Alarm conditions keyed by their ID, filled by InitAlarmConditionData and read when rows
        /// are built so that each listed condition id can show its name.
        /// </summary>
        private Dictionary<Int32, CustomAlarmCondition> m_alarmConditionDic = new Dictionary<Int32, CustomAlarmCondition>();

        //不可编辑的属性
        private Dictionary<Int32, List<String>> m_readOnlyPropertyDic = new Dictionary<Int32, List<String>>();

        /// <summary>
        /// 复制粘贴列
        /// </summary>
        private DataGridColumn m_currentColumn;

        /// <summary>
        /// 复制粘贴的GeneralDevicePoint
        /// </summary>
        private GeneralDevicePoint m_CopyGeneralDevicePoint;

       
        /// <summary>
        /// Defers CommitEdit and Items.Refresh until after CellEditEnding has returned; it keeps
        /// the default interval, so it fires on a later dispatcher pass, and the tick stops it so
        /// it runs once per edit.
        /// </summary>
        private DispatcherTimer timer = new DispatcherTimer();

        //list倒叙的最后的项
        private List<object> m_lastSelectedList = new List<object>();

        /// <summary>
        /// Connection used for every request; when it or the item is null the constructor stops
        /// early, and no data is loaded and no grid handler is hooked.
        /// </summary>
        UiServerTcpCommunication m_Communication;

        ItemDisplayer m_NameObject;

        /// <summary>
        /// Server objects keyed by the Index they had when loaded; a batch edit looks a row's point
        /// up here by that original index, so a row whose PointIndex was edited still finds it.
        /// </summary>
        Dictionary<Int32, UiDevicePoint> m_DicDevicePointData = new Dictionary<int, UiDevicePoint>();

        /// <summary>
        /// Rows bound to the grid; the batch edit may replace this reference with the collection
        /// passed to batchEditAllDevicePoint.
        /// </summary>
        ObservableCollection<GeneralDevicePoint> m_GeneralDevicePointData = new ObservableCollection<GeneralDevicePoint>();

        /// <summary>
        /// Position of the row the batch edit is working on; it moves forward once per processed
        /// row and goes back to 0 only when a run finishes without an ImportEnd handler.
        /// </summary>
        private int m_Index = 0;

        #endregion

        /// <summary>
        /// 存储间隔选项
        /// </summary>
        public List<int> PointTimeItems { get; set; }

        #region Constructor
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="itemDisplayer"></param>
        /// <param name="communication"></param>
        public BatchEditDevicePointControl(ItemDisplayer itemDisplayer, UiServerTcpCommunication communication)
        {
            InitializeComponent();
            // The grid is bound to the row collection before any data arrives, so rows added later
            // by the load callback show up through ObservableCollection notifications.
            this.DataPresenter1.IsReadOnly = false;
            this.DataPresenter1.ItemsSource = this.m_GeneralDevicePointData;
            this.CloseButtonVisibility = Visibility.Collapsed;
            // With a missing item or connection the dialog shows an empty grid: the handlers, the
            // column item sources and the read-only table below are never set up.
            if (itemDisplayer == null || communication == null)
                return;
            m_Communication = communication;
            m_NameObject = itemDisplayer;

            // The device points are loaded only inside this callback, after the alarm-condition
            // reply has finished; loading them first would leave every row's AlarmConditionsDes
            // empty, because rows get their text only while the dictionary has entries.
            InitAlarmConditionData(new Action<Boolean>((res) =>
                {
                    loadDevicePointData(itemDisplayer);
                }));

            // These handlers carry the multi-row behaviour: edits and pastes reach all selected
            // rows, the clicked column is remembered for copy and paste, and the cells being
            // edited are tinted red.
            this.DataPresenter1.CellEditEnding += new EventHandler<DataGridCellEditEndingEventArgs>(DataPresenter1_CellEditEnding);
            this.DataPresenter1.SelectedCellsChanged += new SelectedCellsChangedEventHandler(DataPresenter1_SelectedCellsChanged);
            this.DataPresenter1.PreviewKeyDown += new KeyEventHandler(DataPresenter1_KeyDown);
            this.DataPresenter1.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(DataPresenter1_PreviewMouseLeftButtonDown);
            this.DataPresenter1.BeginningEdit += new EventHandler<DataGridBeginningEditEventArgs>(DataPresenter1_BeginningEdit);

            timer.Tick += new EventHandler(timer_Tick);

            // Fills the PointSaveTime column choices with the 25 whole numbers from 0 to 24.
            PointTimeItems = new List<int>();
            for (int i = 0; i <= 24; i++)
            {
                PointTimeItems.Add(i);
            }
            this.columnPointSaveTime.ItemsSource = PointTimeItems;
            this.columnDevicePointType.ItemsSource = DevicePointClassUtility.Singleton.GetDevicePointClassList(communication.RemoteStringMachineCode);

            // Must run before the user can paste, because CanPropertyEdite reads the table built
            // here.
            SetReadOnlyProperties();
        }

        #region 属性依赖信息
        /// <summary>
        /// Builds the table of properties that a paste may not change, keyed by point class id;
        /// classes missing from the table accept every property.
        /// </summary>
        private void SetReadOnlyProperties()
        {
            m_readOnlyPropertyDic.Clear();
            // Each list names GeneralDevicePoint properties; PointClassId is in every list, so
            // pasting never changes a row's class.
            m_readOnlyPropertyDic.Add(21, new List<String>{"PointClassId", 
                                                           "OpenAndClose0Value",
                                                           "OpenAndClose0Description",
                                                            "OpenAndClose1Description",
                                                           "OpenAndClose1Value",
                                                           "OpenAndClosePulseLength"});

            m_readOnlyPropertyDic.Add(20, new List<String>{"PointClassId",
                                                           "IsEnableSaveThreshold", 
                                                           "SaveThreshold"});

            m_readOnlyPropertyDic.Add(22, new List<String>{"PointClassId", 
                                                            "OpenAndClose0Value",
                                                            "OpenAndClose0Description",
                                                            "OpenAndClose1Description",
                                                            "OpenAndClose1Value",
                                                            "OpenAndClosePulseLength"});

            m_readOnlyPropertyDic.Add(27, new List<String>{"PointClassId", 
                                                           "DevicePointAlarmConditions",
                                                           "Formula",
                                                           "OpenAndClose0Description",
                                                            "OpenAndClose1Description",
                                                           "OpenAndClose1Value",
                                                           "OpenAndClosePulseLength",
                                                           "IsExpressionSave",
                                                           "SaveExpression",
                                                           "ExpressionSaveThreshold",
                                                           "IsEnableSaveThreshold", 
                                                           "SaveThreshold"});

            m_readOnlyPropertyDic.Add(24, new List<String>{"PointClassId",
                                                           "DevicePointAlarmConditions",
                                                           "Formula",
                                                            "OpenAndClose0Value",
                                                            "OpenAndClose0Description",
                                                             "OpenAndClose1Description",
                                                            "OpenAndClose1Value",
                                                            "OpenAndClosePulseLength",
                                                            "IsExpressionSave",
                                                            "SaveExpression",
                                                            "ExpressionSaveThreshold",
                                                            "IsEnableSaveThreshold", 
                                                            "SaveThreshold"});

            m_readOnlyPropertyDic.Add(26, new List<String>{"PointClassId",
                                                           "DevicePointAlarmConditions",
                                                           "Formula",
                                                            "OpenAndClose0Description",
                                                             "OpenAndClose1Description",
                                                            "OpenAndClose1Value",
                                                            "OpenAndClosePulseLength",
                                                            "IsExpressionSave",
                                                            "SaveExpression",
                                                            "ExpressionSaveThreshold",
                                                            "IsEnableSaveThreshold", 
                                                            "SaveThreshold"});

            m_readOnlyPropertyDic.Add(802, new List<String>{"PointClassId",
                                                            "DevicePointAlarmConditions",
                                                            "Formula",
                                                             "OpenAndClose0Description",
                                                              "OpenAndClose1Description",
                                                             "OpenAndClose1Value",
                                                             "OpenAndClosePulseLength",
                                                             "IsExpressionSave",
                                                             "SaveExpression",
                                                             "ExpressionSaveThreshold",
                                                             "IsEnableSaveThreshold",
                                                             "SaveThreshold"});
        }

        /// <summary>
        /// Returns false only when the row's class has an entry and that entry lists the property;
        /// a null row, a blank name or an unknown class gives true. Example: a row with
        /// PointClassId 20 and "SaveThreshold" gives false, while the same row with "Unit" gives
        /// true.
        /// </summary>
        private Boolean CanPropertyEdite(GeneralDevicePoint pointData, String propertyName)
        {
            if ((pointData != null) && !String.IsNullOrWhiteSpace(propertyName) && m_readOnlyPropertyDic.ContainsKey(pointData.PointClassId))
            {
                if (m_readOnlyPropertyDic[pointData.PointClassId].Contains(propertyName))
                    return false;
            }
            return true;
        }
        #endregion

        #endregion

        #region Event Handle

        /// <summary>
        /// Handles Ctrl+C and Ctrl+V inside the grid; both need a column chosen by an earlier left
        /// click, and a paste copies just that column's value from the copied row into every
        /// selected row.
        /// </summary>
        private void DataPresenter1_KeyDown(object sender, KeyEventArgs e)
        {
            // Equality means Control alone; with Shift or Alt also held, neither shortcut is
            // handled.
            if (e.KeyboardDevice.Modifiers == ModifierKeys.Control)
            {
                if (e.Key == Key.C)
                {
                    GeneralDevicePoint copyXml = null;
                    // No column has been clicked yet, so the copy is ignored and the key press is
                    // left unhandled.
                    if (m_currentColumn == null)
                        return;
                    if (this.DataPresenter1.SelectedItems != null && this.DataPresenter1.SelectedItems.Count>0)
                    {
                        // Only the first selected row is kept; what is remembered is the row
                        // object itself, so the value that gets pasted is whatever that row holds
                        // at paste time.
                        copyXml = this.DataPresenter1.SelectedItems[0] as GeneralDevicePoint;
                    }
                   

                    // When nothing is selected this stores null, which makes later pastes do
                    // nothing until another copy.
                    m_CopyGeneralDevicePoint = copyXml;
                    e.Handled = true;
                }

                if (e.Key == Key.V)
                {

                    // An empty selection ends the paste; a null SelectedItems goes on to the loop
                    // below.
                    if (this.DataPresenter1.SelectedItems != null && this.DataPresenter1.SelectedItems.Count == 0)
                        return;
                    if (m_CopyGeneralDevicePoint == null || m_currentColumn == null)
                        return;

                    foreach (object selectedItem in this.DataPresenter1.SelectedItems)
                    {
                        GeneralDevicePoint generalPointObj = selectedItem as GeneralDevicePoint;
                        if (generalPointObj != null)
                        {
                            // The alarm column pastes the shown text and the id list together, so
                            // the two stay in step; this happens for every row, without the
                            // read-only check.
                            if (m_currentColumn == m_alarmConditionsColumn)
                            {
                                generalPointObj.AlarmConditionsDes = m_CopyGeneralDevicePoint.AlarmConditionsDes;
                                generalPointObj.DevicePointAlarmConditions = m_CopyGeneralDevicePoint.DevicePointAlarmConditions;
                                continue;
                            }

                            // The property to copy comes from the column's SortMemberPath and,
                            // when that is blank, from the path of a bound column's binding.
                            String propertyName = m_currentColumn.SortMemberPath;
                            if (String.IsNullOrWhiteSpace(propertyName))
                            {
                                DataGridBoundColumn boundColumn = m_currentColumn as DataGridBoundColumn;
                                if (boundColumn != null)
                                    propertyName = (boundColumn.Binding as Binding).Path.Path;
                            }
                            PropertyInfo propertyInfo = typeof(GeneralDevicePoint).GetProperty(propertyName);
                            // Reflection finds the property by name; an unknown name or one listed
                            // as read-only for this row's class skips the row.
                            if ((propertyInfo != null) && CanPropertyEdite(generalPointObj, propertyName))
                            {
                                if (propertyName == "PointIndex")
                                {
                                    // A point marked with NoModifiedIndexAttribute keeps its
                                    // index, and the paste moves on to the next row.
                                    if (generalPointObj.DevicePoint.NameObjectAttribute.TestAttribute(DevicePointClassId, NoModifiedIndexAttribute)) //操作员无法修改
                                    {
                                        continue;
                                    }
                                }
                                object obj = propertyInfo.GetValue(m_CopyGeneralDevicePoint, null);
                                // A null value in the copied row is never pasted, so blank sources
                                // leave the targets unchanged.
                                if (obj != null)
                                    propertyInfo.SetValue(generalPointObj, obj, null);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tints the edited column's cell red in every selected row to show which rows the edit
        /// will reach; the alarm column instead opens a picker and cancels the in-cell edit.
        /// </summary>
        private void DataPresenter1_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            try
            {
                for (int i = 0; i < this.DataPresenter1.SelectedItems.Count; i++)
                {
                    // ContainerFromItem returns no row for items whose rows are not generated, for
                    // example ones scrolled out of a virtualized view, so only visible rows are
                    // tinted.
                    DataGridRow row = this.DataPresenter1.ItemContainerGenerator.ContainerFromItem(this.DataPresenter1.SelectedItems[i]) as DataGridRow;
                    if (row != null)
                    {
                        FrameworkElement fe = e.Column.GetCellContent(row);
                        if (fe != null)
                        {
                            if (fe is TextBlock)
                            {
                                ((TextBlock)fe).Foreground = Brushes.Red;
                            }
                            else if (fe is TextBox)
                            {
                                ((TextBox)fe).Foreground = Brushes.Red;
                            }
                        }
                    }
                }

                if (e.Column == m_alarmConditionsColumn)
                {
                    // The picker is opened only for a row that has an alarm id list; e.Cancel
                    // below runs in either case, so the alarm cell is never edited as text.
                    GeneralDevicePoint pointData = e.Row.DataContext as GeneralDevicePoint;
                    if (pointData != null && pointData.DevicePointAlarmConditions != null)
                    {
                        var dlg = new DeviceCustomerAlarmConditionDialog(true);
                        dlg.Communicator = m_Communication;
                        // The dialog starts with the row's current ids ticked; a copy of the list
                        // is handed over, so changes in the dialog reach the row only through the
                        // OK branch below.
                        dlg.SelectedAlarmItems = pointData.DevicePointAlarmConditions.ToList();
                        dlg.ShowDialog((obj, res) =>
                                             {
                                                 // Only an OK result with a selection rewrites the
                                                 // row; cancelling leaves the text and the ids
                                                 // unchanged.
                                                 if (dlg.DialogResult == VCom.Windows.DialogResult.OK)
                                                 {
                                                     if (dlg.SelectedAlarms != null)
                                                     {
                                                         List<Int32> condtionIdList = new List<int>();
                                                         String desc = String.Empty;
                                                         // Builds the text in the same "id,name" form,
                                                         // separated by semicolons, that
                                                         // GetGeneralDevicePointData uses. Example:
                                                         // conditions 4 "High" and 9 "Low" give
                                                         // "4,High;9,Low".
                                                         foreach (CustomAlarmCondition condition in dlg.SelectedAlarms)
                                                         {
                                                             condtionIdList.Add(condition.ID);
                                                             if (!String.IsNullOrWhiteSpace(desc))
                                                             {
                                                                 desc += ";";
                                                             }
                                                             desc += condition.ID.ToString() + "," + condition.Name;
                                                         }

                                                         // Only the row that was clicked is changed; the
                                                         // other selected rows keep their conditions.
                                                         pointData.AlarmConditionsDes = desc;
                                                         pointData.DevicePointAlarmConditions = condtionIdList;
                                                     }

                                                 }
                                             }, false, false);
                    }
                    e.Cancel = true;
                }
            }
            catch
            {
            }
        }

        //修改属性类型的值
        private void DataPresenter1_CellEditEnding(object sender, System.Windows.Controls.DataGridCellEditEndingEventArgs e)
        {
            // Applies the text or combo value just entered to every selected row, so one edit
            // changes all of them; failures at any step are ignored and leave rows unchanged.
            try
            {
                String propertyName = e.Column.SortMemberPath;
                // Columns without a SortMemberPath are left to the grid's own binding and reach
                // only the edited row.
                if (String.IsNullOrEmpty(propertyName))
                    return;

                // The property is looked up on the edited row's object; if it does not exist, the
                // exception ends the handler through the outer catch before any row is changed.
                PropertyInfo propertyInfo = (e.EditingElement.DataContext).GetType().GetProperty(propertyName);
                propertyInfo.GetValue(e.EditingElement.DataContext, null);


                TextBox txt = e.EditingElement as TextBox;
                ComboBox combo = e.EditingElement as ComboBox;
                // Other editors, such as check boxes, are not spread to other rows and do not
                // start the timer.
                if (txt != null || combo != null)
                {
                    for (int i = 0; i < this.DataPresenter1.SelectedItems.Count; i++)
                    {
                        GeneralDevicePoint fromData = this.DataPresenter1.SelectedItems[i] as GeneralDevicePoint;
                        if (fromData != null)
                        {

                            DataGridColumn column = e.Column;
                            // These checks break out of the loop, so a missing property stops the
                            // remaining rows too, not only the current one.
                            if (column == null)
                                break;
                            string memberPath = column.SortMemberPath;
                            var dataType = fromData.GetType();
                            if (dataType == null)
                                break;
                            var rowProperty = dataType.GetProperty(memberPath); 
                            if (rowProperty == null)
                                break;
                            object realData = null;
                            object propinfoData = null;

                            // A text box gives its raw string and a combo box its selected item;
                            // both are then converted to the row property's type.
                            if (txt != null)
                                propinfoData = txt.Text;
                            else if (combo != null)
                                propinfoData = combo.SelectedItem;

                            try
                            {
                                // Convert.ChangeType handles conversions such as "12" to Int32;
                                // text that cannot be converted, like "abc" for an Int32 column,
                                // throws, leaves realData null, and that row keeps its old value.
                                realData = System.Convert.ChangeType(propinfoData, rowProperty.PropertyType);
                            }
                            catch
                            {
                            }

                            if (realData != null)
                                rowProperty.SetValue(fromData, realData, null);
                        }
                    }
                    // The grid is committed and refreshed later from timer_Tick, so the values set
                    // here show in all rows after the current edit has ended.
                    timer.Start();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs once after an edit: the stop comes first so a failing commit cannot make the timer
        /// fire again, then CommitEdit and Items.Refresh redraw the rows changed by the edit.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                this.timer.Stop();

                this.DataPresenter1.CommitEdit();
                this.DataPresenter1.Items.Refresh();
            }
            catch
            { }
      
        }

        /// <summary>
        /// Moves the red highlight: cells tinted by the last selection go back to black, then the
        /// current column's cell in each selected row is tinted and recorded so the next change can
        /// undo it.
        /// </summary>
        private void DataPresenter1_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            try
            {
                foreach (object obj in m_lastSelectedList)
                {
                    if (obj is TextBlock)
                    {
                        ((TextBlock)obj).Foreground = Brushes.Black;
                    }
                    else if (obj is TextBox)
                    {
                        ((TextBox)obj).Foreground = Brushes.Black;
                    }
                }
                m_lastSelectedList.Clear();
                for (int i = 0; i < this.DataPresenter1.SelectedItems.Count; i++)
                {
                    DataGridRow row = this.DataPresenter1.ItemContainerGenerator.ContainerFromItem(this.DataPresenter1.SelectedItems[i]) as DataGridRow;
                    if (row != null)
                    {
                        // Only the column of the current cell is tinted; when there is no current
                        // cell, reading its Column throws and the catch leaves the highlight
                        // cleared.
                        var cellContent = this.DataPresenter1.CurrentCell.Column.GetCellContent(row);
                        if (cellContent != null)
                        {
                            if (cellContent is TextBlock)
                            {
                                ((TextBlock)cellContent).Foreground = Brushes.Red;
                                m_lastSelectedList.Add(cellContent);
                            }
                            else if (cellContent is TextBox)
                            {
                                ((TextBox)cellContent).Foreground = Brushes.Red;
                                m_lastSelectedList.Add(cellContent);
                            }
                        }
                    }
                }
            }
            catch
            {
            }


        }

        /// <summary>
        /// 获取选中列
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void DataPresenter1_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Runs on the preview pass, before the grid handles the click, so the clicked column
            // is known to the copy and paste keys; each left click replaces it.
            Point testPoint = e.GetPosition(this.DataPresenter1);
            m_currentColumn = this.DataPresenter1.ColumnFromRelativePosition(testPoint);
        }
        #endregion

        #region private methods

        /// <summary>
        /// Asks the top-level server for every object of the alarm-condition class and fills
        /// m_alarmConditionDic; finishAction gets false when there is no connection and true once
        /// the last reply message has been handled.
        /// </summary>
        private void InitAlarmConditionData(Action<Boolean> finishAction = null)
        {
            if (m_Communication == null)
            {
                if (finishAction != null)
                    finishAction.Invoke(false);
                return;
            }
            // Clearing first means a repeated call rebuilds the dictionary instead of mixing old
            // and new entries.
            m_alarmConditionDic.Clear();
            UiMessageBag requestMsg = new UiMessageBag((int)MessageGetClassObjects, 
                m_Communication.TopLevelServerNO, MsgProperty.Normal, false);

            // The request lists save mode, class, a flag and -1 in that order; the meaning of the
            // last two values is not shown here.
            requestMsg.MessageData.Add(UiObjectSaveMode.FullSave);
            requestMsg.MessageData.Add(AlarmConditionClassId); //报警条件类;
            requestMsg.MessageData.Add(true);
            requestMsg.MessageData.Add(-1);

            m_Communication.SendMessageBag(requestMsg, (com, listenFollowMsg, requestMsgBag) =>
                {
                    // Failed or short replies add nothing but still reach the follow-message check
                    // below, so finishAction runs even when no condition was loaded.
                    if (ResultCodeEnumJudgeHelper.IsSucceeded(listenFollowMsg.Head.ErrorCode))
                    {
                        if (listenFollowMsg.MessageData.Count >= 7)
                        {
                            // The condition list is read from slot 6 of the reply; entries that
                            // are not UiDevicePointAlarmCondition are skipped.
                            var alarmConditionList = listenFollowMsg.MessageData[6] as List<UiNameObject>;
                            if (alarmConditionList != null && alarmConditionList.Count > 0)
                            {
                                foreach (UiNameObject nameObj in alarmConditionList)
                                {
                                    UiDevicePointAlarmCondition alarmCondition = nameObj as UiDevicePointAlarmCondition;
                                    if (alarmCondition != null)
                                    {
                                        CustomAlarmCondition customObj = new CustomAlarmCondition(m_Communication.RemoteStringMachineCode,alarmCondition);
                                        GetConditionDesc(customObj);
                                        // The indexer is used instead of Add, so an ID that
                                        // repeats across reply messages replaces the earlier entry
                                        // instead of throwing.
                                        m_alarmConditionDic[customObj.ID] = customObj;
                                    }
                                }
                            }
                        }

                    }

                    // A reply can arrive as several messages; finishAction waits for the one
                    // without a follow-up, so the device points load only after all conditions are
                    // in.
                    if (!listenFollowMsg.Head.HasFollowMsg)
                    {
                        if (finishAction != null)
                            finishAction.Invoke(true);
                    }
                });
        }

        /// <summary>
        /// Fills DevicePointCondition from the first two condition parameters, each preceded by a
        /// space. Example: parameters "A" and "B" give " A B"; with fewer than two parameters the
        /// value is left as it was.
        /// </summary>
        void GetConditionDesc(CustomAlarmCondition alarmCondition)
        {
            UiDevicePointAlarmCondition descConditon = alarmCondition.AlarmCondition as UiDevicePointAlarmCondition;
            if (descConditon != null)
            {
                if (descConditon.ConditionParamCollection.Length >= 2)
                {
                    alarmCondition.DevicePointCondition = " " + descConditon.ConditionParamCollection[0].Param
                        + " " + descConditon.ConditionParamCollection[1].Param;
                }
            }
        }

        #endregion

        /// <summary>
        /// 查找指定类型的第一个可视子元素
        /// </summary>
        /// <param name="parent"></param>
        /// <returns></returns>
        public static T GetVisualChild<T>(Visual parent) where T : Visual
        {
            // Depth-first search for the first visual descendant of type T; each child is tested
            // itself before its subtree, and default(T), which is null, is returned when nothing
            // matches.
            T child = default(T);
            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < numVisuals; i++)
            {
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
                    // Recursion goes into a child's subtree only when that child is not a T, so
                    // for Grid > Border > TextBox searching for a TextBox the Border is entered
                    // and the TextBox is returned.
                    child = GetVisualChild<T>(v);
                }
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }

        /// <summary>   
        /// 聚焦到新的UiNameObject上
        /// </summary>   
        public ItemDisplayer FocuseNameObject
        {
            get { return m_NameObject; }
            // Setting this only replaces the item used by later requests; it does not reload the
            // grid.
            set
            {
                m_NameObject = value;

            }
        }

        #region 加载数据
        /// <summary>
        /// Requests the item's child device points, including derived classes, and turns each one
        /// into a grid row; rows are gathered over all reply messages and added sorted by
        /// PointIndex only when the last message arrives.
        /// </summary>
        private void loadDevicePointData(ItemDisplayer nameObject)
        {
            if (nameObject == null)
                return;

            // This list lives in the closure, so it gathers points across every reply message
            // until the final one.
            List<GeneralDevicePoint> devicePointData = new List<GeneralDevicePoint>();
            UiMessageBag uimsg = new UiMessageBag((int)MessageGetSubObjects, nameObject.ServerNO, MsgProperty.Normal, false);

            uimsg.MessageData = new List<object>();

            uimsg.MessageData.Add(UiObjectSaveMode.FullSave);
            uimsg.MessageData.Add(new UiObjectIdentity(nameObject.ObjectClassId, nameObject.Id));
            List<GetSpecialSubObjectsType> subTypeRequstList = new List<GetSpecialSubObjectsType>();
            // IsDerivedClass asks for subclasses too, which is why analog, digital and numeric
            // points come back and are handled by the switch in GetGeneralDevicePointData.
            subTypeRequstList.Add(new GetSpecialSubObjectsType() { ClassID = DevicePointClassId, IsDerivedClass = true });
            uimsg.MessageData.Add(subTypeRequstList);

            m_Communication.SendMessageBag(uimsg, (tcpCom, responseMsg, requestMsg) =>
            {
                // Only replies with exactly three data items are read; a final reply of another
                // shape is skipped, leaving the grid unfilled and AllDevicePointLoadEnd not
                // raised.
                if (responseMsg != null && responseMsg.MessageData.Count == 3)
                {
                    foreach (UiDevicePoint devPoint in responseMsg.MessageData[2] as List<UiNameObject>)
                    {

                        // Points carrying DynamicChangePropertyAttribute are left out, so they get
                        // neither a row nor an entry in m_DicDevicePointData.
                        if (devPoint.ObjectAttribute.TestAttribute(DevicePointClassId, DynamicChangePropertyAttribute) == false)
                        {
                            var genDeviPoint = new GeneralDevicePoint();

                            genDeviPoint.DeviceClassId = (Int32)devPoint.ObjectClassId;
                            //加载通用数据
                            GetGeneralDevicePointData(ref genDeviPoint, devPoint);

                            devicePointData.Add(genDeviPoint);

                            // Dictionary.Add throws on a repeated key, so two points with the same
                            // Index in the reply end this callback with an exception.
                            m_DicDevicePointData.Add(devPoint.Index, devPoint);
                        }
                    }
                    if (!responseMsg.Head.HasFollowMsg)
                    {

                        // The progress bar spans 0 to the number of rows, and the batch edit later
                        // sets its value to each processed row's position.
                        this.prbEditDevicePoint.Minimum = 0;
                        this.prbEditDevicePoint.Maximum = devicePointData.Count;
                        // Orders rows by PointIndex, smallest first. Example: x=3, y=5 gives
                        // y-x=2, not equal, so -1 puts x first; x=5, y=3 gives -2, so 1 puts x
                        // after; equal indexes give 0.
                        devicePointData.Sort(new Comparison<GeneralDevicePoint>((x,y) =>
                        {
                            if (y.PointIndex - x.PointIndex >= 0)
                            {
                                if (y.PointIndex != x.PointIndex)
                                    return -1;
                                else
                                    return 0;
                            }
                            else
                            {
                                return 1;
                            }
                        }));
                        foreach (GeneralDevicePoint ev in devicePointData)
                        {
                            this.m_GeneralDevicePointData.Add(ev);
                        }
                        // Raised once all rows are in the grid, after the sort.
                        if(AllDevicePointLoadEnd!=null)
                            AllDevicePointLoadEnd();
                    }
                }
            });
        }

        /// <summary>
        /// Copies a server device point into a grid row: common fields first, then the alarm text,
        /// then fields that only the analog, digital and numeric classes have.
        /// </summary>
        private void GetGeneralDevicePointData(ref GeneralDevicePoint genDeviPoint, UiDevicePoint devicePoint)
        {
            genDeviPoint.PointClassId = (Int32)devicePoint.ObjectClassId;
            genDeviPoint.PointName = devicePoint.FullName;
            genDeviPoint.PointIndex = devicePoint.Index;
            genDeviPoint.PointInputOutPut = (Int32)devicePoint.Direction;
            // IsDisplay is 1 when the point has DisplayedAttribute under the device-point class
            // and 0 otherwise; setGeneralDevicePointData turns it back into that attribute.
            genDeviPoint.IsDisplay = devicePoint.NameObjectAttribute.TestAttribute(DevicePointClassId, DisplayedAttribute) ? 1 : 0;



            // IsSave is 0 when SaveToDBCondition is "0" or empty and 1 for any other text, such as
            // "1"; a write-back stores it as "0" or "1".
            genDeviPoint.IsSave = Convert.ToInt32(!((devicePoint.SaveToDBCondition == "0" || devicePoint.SaveToDBCondition == "")));
            // Negative interval times are shown as 0, so saving the row later writes 0 in their
            // place.
            genDeviPoint.SaveTime = (devicePoint.IntervalTime < 0 ? 0 : devicePoint.IntervalTime);
            genDeviPoint.DevicePoint = devicePoint;
            // Int is the default check type; the analog and numeric cases below switch it to
            // Double and UInt.
            genDeviPoint.EditTextCheckType = ValueCheckType.Int;

            //测控点类型
            genDeviPoint.DevicePointType = DevicePointClassUtility.Singleton.GetDevicePointClass(m_Communication.RemoteStringMachineCode,
                                                                                                devicePoint.DevicePointType);

            //报警条件       
            genDeviPoint.DevicePointAlarmConditions = devicePoint.DevicePointAlarmCondition.ToList();
            // Alarm text is built only when the dictionary has entries; otherwise the row holds
            // the id list with no text.
            if (m_alarmConditionDic != null && m_alarmConditionDic.Count > 0)
            {
                foreach (Int32 alarmConditionId in devicePoint.DevicePointAlarmCondition)
                {
                    if (!String.IsNullOrWhiteSpace(genDeviPoint.AlarmConditionsDes))
                    {
                        genDeviPoint.AlarmConditionsDes += ";";
                    }
                    String displayCondition = String.Empty;
                    if (m_alarmConditionDic.ContainsKey(alarmConditionId))
                    {
                        // A known id shows as "id,name" and an unknown one as "id,". Example: ids
                        // 5 and 9 with only 5 named "High" give "5,High;9,".
                        displayCondition = alarmConditionId.ToString() + "," + m_alarmConditionDic[alarmConditionId].Name;
                    }
                    else
                    {
                        //定义报警条件なし的处理
                        displayCondition = alarmConditionId.ToString() + ",";
                    }

                    genDeviPoint.AlarmConditionsDes += displayCondition;
                }
            }

            switch (devicePoint.ObjectClassId)
            {
                //模拟
                case AnalogPointClassId:
                    UiAnalogPoint analogPoint = (UiAnalogPoint)devicePoint;
                    genDeviPoint.Formula = analogPoint.Conversion;
                    genDeviPoint.Unit = analogPoint.Units;
                    Int32 accuracy;
                    // Format is used as the accuracy only when it parses as an integer; otherwise
                    // Accuracy keeps its initial value.
                    if (Int32.TryParse(analogPoint.Format, out accuracy))
                        genDeviPoint.Accuracy = accuracy;
                    genDeviPoint.IsPointSave = Convert.ToInt32(analogPoint.PointSaveToDB);
                    genDeviPoint.PointSaveTime = (int)analogPoint.PointIntervalTime;
                    genDeviPoint.EditTextCheckType = ValueCheckType.Double;
                    // Thresholds are shown as strings, and setGeneralDevicePointData parses them
                    // back with float.Parse for analog points and int.Parse for numeric points.
                    genDeviPoint.SaveThreshold = analogPoint.SaveThreshold + "";
                    genDeviPoint.Threshold = analogPoint.Threshold + "";
                    break;
                //数字
                case DigitalPointClassId:
                    UiDigitalPoint digitalPoint = (UiDigitalPoint)devicePoint;
                    genDeviPoint.OpenAndClose0Value = digitalPoint.Signal0Type;
                    genDeviPoint.OpenAndClose0Description = digitalPoint.Signal0Desc;
                    genDeviPoint.OpenAndClose1Description = digitalPoint.Signal1Desc;
                    genDeviPoint.OpenAndClosePulseLength = digitalPoint.PulseTime;
                    // Builds "0,text;1,text" from the two signal descriptions, skipping an empty
                    // one. Example: "Off" and "On" give "0,Off;1,On"; only "On" gives "1,On"; two
                    // empty texts give "".
                    String digitalDes = "";
                    if (digitalPoint.Signal0Desc != "")
                        digitalDes = "0," + digitalPoint.Signal0Desc;
                    if (digitalDes != "" && digitalPoint.Signal1Desc != "")
                        digitalDes += ";";
                    if (digitalPoint.Signal1Desc != "")
                        digitalDes += "1," + digitalPoint.Signal1Desc;
                    genDeviPoint.DynamicPointOrValuePoint = digitalDes;

                    genDeviPoint.OpenAndClosePulseLength = digitalPoint.PulseTime;
                    break;
                //计数
                case NumericPointClassId:
                    UiNumericPoint numPoint = (UiNumericPoint)devicePoint;
                    genDeviPoint.Unit = numPoint.Units;
                    genDeviPoint.Formula = numPoint.Conversion;
                    String numDynamic = "";
                   
                    // Joins the numeric point's value map in the same "key,text" form with
                    // semicolons between pairs. Example: {0:"Stop", 1:"Run"} gives "0,Stop;1,Run".
                    foreach(KeyValuePair<Int32,String> kvp in numPoint.Values)
                    {
                        if (numDynamic != "")
                            numDynamic += ";" + kvp.Key + "," + kvp.Value;
                        else
                            numDynamic +=  kvp.Key + "," + kvp.Value;
                    }
                    genDeviPoint.DynamicPointOrValuePoint = numDynamic;

                    // PointSaveToDB becomes 1 or 0, and setGeneralDevicePointData turns it back
                    // with Convert.ToBoolean.
                    genDeviPoint.IsPointSave = Convert.ToInt32(numPoint.PointSaveToDB);
                    genDeviPoint.PointSaveTime = (int)numPoint.PointIntervalTime;
                    genDeviPoint.EditTextCheckType = ValueCheckType.UInt;
                    genDeviPoint.SaveThreshold = numPoint.SaveThreshold + "";
                    genDeviPoint.Threshold = numPoint.Threshold + "";
                    break;
            }
        }
        #endregion

        #region IDispose
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion

        /// <summary>
        /// 批量修改实时测控点
        /// </summary>
        private void btnBatchEdit_Click(object sender, RoutedEventArgs e)
        {
            // Starts the write-back from the row at m_Index, which is 0 unless an earlier run was
            // ended through ImportEnd.
            batchEditAllDevicePoint(m_GeneralDevicePointData);
        }

        /// <summary>
        /// Writes one row back per call and calls itself for the next; after a server request it
        /// continues from the reply callback, so only one change request is outstanding at a time.
        /// A run ends when m_Index reaches the row count.
        /// </summary>
        public void batchEditAllDevicePoint(ObservableCollection<GeneralDevicePoint> gens)
        {
            // Listeners hear the index of the row about to be processed on every call, including
            // the final call where m_Index equals the count.
            if (PlanValueChanage != null)
            {
                PlanValueChanage(m_Index);
            }
            m_GeneralDevicePointData = gens;
            // Both buttons stay disabled until the run ends through the message-box branch; an
            // empty collection or an ImportEnd handler leaves them disabled.
            this.btnBatchEdit.IsEnabled = false;
            this.btnClose.IsEnabled = false;

                if (m_GeneralDevicePointData.Count != 0)
                {
                    if (m_Index < m_GeneralDevicePointData.Count)
                    {
                        UiDevicePoint devicePoint = m_GeneralDevicePointData[m_Index].DevicePoint;
                        // The index is read before setGeneralDevicePointData overwrites it with
                        // the row's PointIndex, because m_DicDevicePointData is keyed by the index
                        // the point was loaded with.
                        Int32 loadedIndex = devicePoint.Index;
                        String errorDesc = null;

                        try
                        {
                            errorDesc = setGeneralDevicePointData(ref devicePoint, m_GeneralDevicePointData[m_Index]);
                            m_GeneralDevicePointData[m_Index].MessageError = errorDesc;
                        }
                        catch
                        {
                            // A thrown exception, such as a threshold that float.Parse or
                            // int.Parse rejects, marks the row with a general error text and moves
                            // on to the next row.
                            GeneralDevicePoint gd = m_GeneralDevicePointData[m_Index];
                            gd.MessageError = MultiLanguageHelper.GetMultiLanguage("UiDeviceError.Description");
                            // Writing the row back into the same slot makes the
                            // ObservableCollection raise a replace notification, so the grid
                            // redraws the error text.
                            m_GeneralDevicePointData[m_Index] = gd;
                            this.prbEditDevicePoint.Value = m_Index;
                            m_Index++;
                            batchEditAllDevicePoint(gens);
                            return;
                        }

                        // A non-null result is an error key from setGeneralDevicePointData; it is
                        // stored as the row's message as it is and the row is not sent.
                        if (errorDesc != null)
                        {
                            this.prbEditDevicePoint.Value = m_Index;
                            m_Index++;
                            batchEditAllDevicePoint(gens);
                            return;
                        }

                        UiDevicePoint belongsDevicePoint = null;
                        if (this.m_DicDevicePointData.TryGetValue(loadedIndex, out belongsDevicePoint))
                        {
                            // The change is only sent when the loaded object and the edited one
                            // have the same class; otherwise the row is skipped without a message.
                            if (belongsDevicePoint.ObjectClassId == devicePoint.ObjectClassId)
                            {
                                // ComDevicePoint.ChangePro gets the loaded point and the edited
                                // one, and the point it returns is what is sent in the change
                                // request.
                                UiDevicePoint newPoint = ComDevicePoint.ChangePro(belongsDevicePoint, devicePoint);
                                UiMessageBag requestMsgBag = new UiMessageBag((int)MessageChangeObject, this.m_NameObject.ServerNO, MsgProperty.Normal, false);
                                requestMsgBag.MessageData = new List<object>();
                                requestMsgBag.MessageData.Add(new List<UiNameObject>() { newPoint });
                                requestMsgBag.MessageData.Add(requestMsgBag);

                                m_Communication.SendMessageBag(requestMsgBag, (com, responseMSG, requestMSG) =>
                                {
                                    if (requestMsgBag != null)
                                    {
                                        // m_Index still points at the sent row here, because the
                                        // next row is only started after this reply; every reply,
                                        // success included, writes the text for its error code
                                        // into the row.
                                        m_GeneralDevicePointData[m_Index].MessageError = Services.GetText(responseMSG.Head.ErrorCode);

                                        GeneralDevicePoint gd = m_GeneralDevicePointData[m_Index];
                                        gd.MessageError = Services.GetText(responseMSG.Head.ErrorCode);
                                        m_GeneralDevicePointData[m_Index] = gd;

                                        this.prbEditDevicePoint.Value = m_Index;
                                        m_Index++;
                                        // Calling again from the reply moves the run to the next
                                        // row only after the server has answered this one.
                                        batchEditAllDevicePoint(gens);
                                    }
                                });
                            }
                            else
                            {
                                this.prbEditDevicePoint.Value = m_Index;
                                m_Index++;
                                batchEditAllDevicePoint(gens);
                            }
                        }
                        else
                        {
                            this.prbEditDevicePoint.Value = m_Index;
                            m_Index++;
                            batchEditAllDevicePoint(gens);
                        }
                    }
                    else
                    {
                        // With an ImportEnd handler the run ends silently: m_Index stays at the
                        // count and the buttons stay disabled; without one the user gets a
                        // message, the buttons come back and m_Index goes back to 0.
                        if (ImportEnd != null)
                        {
                            ImportEnd();
                        }
                        else
                        {
                            UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("UiDeviceError.BatchDevicePoint"), null);
                            this.btnBatchEdit.IsEnabled = true;
                            this.btnClose.IsEnabled = true;
                            this.prbEditDevicePoint.Value = m_Index;
                            m_Index = 0;
                        }
                    }
                }
        }

        /// <summary>
        /// Copies a grid row back into its server point and returns null when it succeeds or an
        /// error key when a description cannot be parsed; parse failures of numbers are not caught
        /// here and reach the caller's catch.
        /// </summary>
        private String setGeneralDevicePointData(ref UiDevicePoint devicePoint, GeneralDevicePoint data)
        {
            devicePoint.FullName = data.PointName;
            devicePoint.Index = data.PointIndex;
            devicePoint.Direction = (UiDevicePoint.IoDirection)data.PointInputOutPut;
            // IsSave is written as its number text, so the condition becomes "0" or "1".
            devicePoint.SaveToDBCondition = data.IsSave.ToString();
            devicePoint.IntervalTime = data.SaveTime;
            // A row with no chosen type keeps the point's current DevicePointType.
            if (data.DevicePointType != null)
            {
                devicePoint.DevicePointType = data.DevicePointType.Id;
            }

            // IsDisplay 1 adds DisplayedAttribute and any other value removes it.
            if (data.IsDisplay == 1)
            {
                devicePoint.ObjectAttribute.AddAttribute(DevicePointClassId, DisplayedAttribute);
            }
            else
            {
                devicePoint.ObjectAttribute.RemoveAttribute(DevicePointClassId, DisplayedAttribute);
            }

            
            // The id list is passed through a set, so repeated ids are dropped. Example: [3, 3, 7]
            // becomes {3, 7}; a null or empty list gives an empty set.
            HashSet<Int32> condtionSet = new HashSet<int>();
            if (data.DevicePointAlarmConditions != null && data.DevicePointAlarmConditions.Count>0)
            {
                foreach (Int32 id in data.DevicePointAlarmConditions)
                {
                    condtionSet.Add(id);
                }
            }
            devicePoint.DevicePointAlarmCondition = condtionSet;

            switch (devicePoint.ObjectClassId)
            {
                case AnalogPointClassId:
                    var analogPoint = (UiAnalogPoint)devicePoint;
                    analogPoint.Units = data.Unit;
                    analogPoint.Conversion = data.Formula;
                    analogPoint.Format = data.Accuracy.ToString();
                    analogPoint.PointIntervalTime = (UInt32)data.PointSaveTime;
                    analogPoint.PointSaveToDB = Convert.ToBoolean(data.IsPointSave);
                    // float.Parse throws on empty or non-numeric text, and the caller then marks
                    // the row with its general error.
                    analogPoint.SaveThreshold = float.Parse(data.SaveThreshold);
                    analogPoint.Threshold = float.Parse(data.Threshold);
                    break;
                case DigitalPointClassId:
                    var digitalPoint = (UiDigitalPoint)devicePoint;
                    // An empty description keeps the point's Signal0Type, SignalType and signal
                    // texts; only PulseTime is then written.
                    if (data.DynamicPointOrValuePoint != "")
                    {
                        var description = ComDevicePoint.FormatDescription(data.DynamicPointOrValuePoint);
                        digitalPoint.Signal0Type = data.OpenAndClose0Value;
                        // SignalType is 1 when Signal0Type is 3 or 4 and 0 for any other value.
                        if (digitalPoint.Signal0Type == 3 || digitalPoint.Signal0Type == 4)
                        {
                            digitalPoint.SignalType = 1;
                        }
                        else
                        {
                            digitalPoint.SignalType = 0;
                        }
                        try
                        {
                            string temp;
                            // Entries keyed 0 and 1 replace the signal texts; a missing key leaves
                            // that text as it was.
                            if (description.TryGetValue(0, out temp))
                            {
                                digitalPoint.Signal0Desc = temp;
                            }
                            if (description.TryGetValue(1, out temp))
                            {
                                digitalPoint.Signal1Desc = temp;
                            }
                        }
                        catch (Exception ex)
                        {
                            return "BatchEditDevicePointControl.descriptionError";
                        }
                    }
                    digitalPoint.PulseTime = data.OpenAndClosePulseLength;
                    break;
                case NumericPointClassId:
                    var numPoint = (UiNumericPoint)devicePoint;
                    numPoint.Conversion = data.Formula;
                    // The numeric point's value map is always replaced: an empty description
                    // clears it, and otherwise it holds the parsed entries.
                    Dictionary<Int32, String> numPointDic = new Dictionary<int, string>();
                    if (data.DynamicPointOrValuePoint != "")
                    {

                        try
                        {
                            var description = ComDevicePoint.FormatDescription(data.DynamicPointOrValuePoint);
                            foreach (KeyValuePair<Int32, String> kvp in description)
                            {
                                // Add throws on a repeated key, which the catch turns into the
                                // description error key.
                                numPointDic.Add(kvp.Key, kvp.Value);
                            }
                        }
                        catch (Exception ex)
                        {
                            return "BatchEditDevicePointControl.descriptionError";
                        }
                    }
                    numPoint.Values = numPointDic;

                    numPoint.Units = data.Unit;

                    numPoint.PointIntervalTime = (UInt32)data.PointSaveTime;
                    numPoint.PointSaveToDB = Convert.ToBoolean( data.IsPointSave);

                    // int.Parse rejects decimals such as "1.5" as well as empty text; the
                    // exception reaches batchEditAllDevicePoint, which marks the row with its
                    // general error.
                    numPoint.Threshold =int.Parse( data.Threshold);
                    numPoint.SaveThreshold =int.Parse( data.SaveThreshold);
                    break;
            }

            return null;
        }

        /// <summary>
        /// PlanValueChanage reports the row index at the start of each batch step, ImportEnd
        /// replaces the closing message of a finished run, and AllDevicePointLoadEnd is raised when
        /// the grid has been filled.
        /// </summary>
        public event Action<Int32> PlanValueChanage;
        public event Action ImportEnd;
        public event Action AllDevicePointLoadEnd;
        /// <summary>
        /// Opens the device picker for importing the rows; it runs only when rows are loaded and a
        /// connection exists, and works in three steps: load the object, ask for its class's object
        /// keys, then show the picker.
        /// </summary>
        private void btnAnyImport_Click(object sender, RoutedEventArgs e)
        {
            if (this.m_GeneralDevicePointData == null || this.m_GeneralDevicePointData.Count == 0)
                return;
            UiServerTcpCommunication com = m_Communication;
            if (com == null)
            {
                return;
            }
            // The item's full object is loaded first because fileterDeviceClass needs its
            // sub-class to filter the object keys.
            loadNameObject(com, new Action<UiNameObject>(nameobject =>
            {
                if (nameobject == null)
                {
                    return;
                }
                // Asks the top-level server for object keys of the item's class, passing the
                // item's server number and a flag as the request data.
                UiMessageBag uimsg = new UiMessageBag((int)MessageFindObjectKey,
                    com.TopLevelServerNO, MsgProperty.Normal, false);
                uimsg.MessageData.Add(this.m_NameObject.ServerNO.Value);
                uimsg.MessageData.Add(this.m_NameObject.ObjectClassId);
                uimsg.MessageData.Add(true);

                com.SendMessageBag(uimsg, (subcom, responseMsg, requestMsg) =>
                {
                    if (responseMsg != null && ResultCodeEnumJudgeHelper.IsSucceeded(responseMsg.Head.ErrorCode)
                        && responseMsg.MessageData.Count > 0)
                    {
                        List<MjObjectKeyAndSubClassID> mjObjectkeyAndSubClassid = responseMsg.MessageData[0] as List<MjObjectKeyAndSubClassID>;
                        // The key list is replaced by one that only holds entries matching the
                        // loaded object's class and sub-class.
                        fileterDeviceClass(nameobject, ref mjObjectkeyAndSubClassid);
                        showSelectNameObjectWin(mjObjectkeyAndSubClassid, subcom, m_NameObject.ObjectClassId);
                    }
                });
            }));
        }

        /// <summary>
        /// Requests the item's full object and passes the first object of the reply to the
        /// callback; an empty or short reply, or a null first object, means the callback is never
        /// called.
        /// </summary>
        private void loadNameObject(UiServerTcpCommunication com, Action<UiNameObject> loadNameObject)
        {
            UiMessageBag uimsg = new UiMessageBag((int)MessageGetObjectInfo, com.TopLevelServerNO, MsgProperty.Normal, false);
            uimsg.MessageData.Add(UiObjectSaveMode.FullSave);
            uimsg.MessageData.Add(new List<UiObjectIdentity>() { new UiObjectIdentity(this.m_NameObject.ObjectClassId, this.m_NameObject.Id) });

            com.SendMessageBag(uimsg, (tcpcom, getResopseObject, getrequestMsg) =>
                {
                    if (getResopseObject == null)
                        return;
                    if (getResopseObject.MessageData.Count < 2)
                        return;
                    // The object list is read from slot 1 of the reply.
                    var nameobjectList = getResopseObject.MessageData[1] as List<UiNameObject>;
                    if (nameobjectList != null && nameobjectList.Count > 0)
                    {
                        var nameobject = nameobjectList[0];
                        if (nameobject != null)
                        {
                            if (loadNameObject != null)
                                loadNameObject(nameobject);
                        }
                    }
                });
        }

        /// <summary>
        /// Keeps only keys whose class equals the object's class and whose sub-class equals the
        /// device's sub-class; when the object is not a UiDeviceBase, the list becomes empty.
        /// </summary>
        private void fileterDeviceClass(UiNameObject nameobject, ref List<MjObjectKeyAndSubClassID> mjObjectkeyAndSubClassid)
        {
            List<MjObjectKeyAndSubClassID> newMjObjectkeyAndSubClassid = new List<MjObjectKeyAndSubClassID>();

            foreach (MjObjectKeyAndSubClassID testMj in mjObjectkeyAndSubClassid)
            {
                UiDeviceBase device = nameobject as UiDeviceBase;
                if (device != null)
                {
                    if (testMj.MjClass.ClassID == (Int32)nameobject.ObjectClassId
                        && testMj.SubClassID == device.ObjectSubClassID)
                    {
                        newMjObjectkeyAndSubClassid.Add(testMj);
                    }
                }
            }

            // The caller's list is replaced through the ref parameter; the list it passed in is
            // not changed.
            mjObjectkeyAndSubClassid = newMjObjectkeyAndSubClassid;
        }

        /// <summary>
        /// Shows a multi-select tree of devices limited to the given keys; after OK the picked
        /// devices and the current rows go to the import window.
        /// </summary>
        private void showSelectNameObjectWin(List<MjObjectKeyAndSubClassID> listKeyObject, UiServerTcpCommunication com, UiClassID classId)
        {
            var uitree = new NameObjectSelectDialog();
            uitree.Header = MultiLanguageHelper.GetMultiLanguage("BatchEditDevicePointControl.SelectDevice",this);
            uitree.Selector.RootNode = (UiTreeDataNode)FrameworkWindowHolder.FrameworkWindow.ServerManager.TreeData.RootNode;
            // Each key becomes a single-node load filter, so the tree loads only those objects; an
            // empty key list gives an empty filter array.
            FilterItem[] itemarray = new FilterItem[listKeyObject.Count];
            for (int i = 0; i < itemarray.Length; i++)
            {
                itemarray[i] = new FilterItem()
                {
                    ClassaID = listKeyObject[i].MjClass.ClassID,
                    Id = listKeyObject[i].MjClass.ID,
                    IsSingleNodeFilter = true
                };
            }
            uitree.Selector.FilterForLoadData = itemarray;
            uitree.Selector.MultiSelect = true;
            uitree.Selector.AutoCheck = false;
            // Check boxes are controlled for nodes of the item's class and turned off for class 0,
            // the value HostClassId also has.
            uitree.Selector.MainTreeView.CheckBoxVisibilityFilter = new FilterItem[]
            {
                new FilterItem(){ClassaID = (Int32)classId,IsControlSubs= true},
                new FilterItem(){ClassaID = 0,Enable = false}
            };
            //筛选
            uitree.Selector.ValidateData = (uiTreeDataNode) =>
            {
                // A node can be chosen only when its class derives from the item's class and not
                // from HostClassId; nodes without object information are refused.
                Boolean bret = false;
                if (uiTreeDataNode != null && uiTreeDataNode.ObjectInfo != null)
                {
                    bret = UiNameObject.IsDerivedFrom(uiTreeDataNode.ObjectInfo.ObjectClassId, classId) &&
                           !UiNameObject.IsDerivedFrom(uiTreeDataNode.ObjectInfo.ObjectClassId, HostClassId);
                }
                return bret;
            };

            uitree.ShowDialog((obj, args) =>
                {
                    if (uitree.DialogResult == VCom.Windows.DialogResult.OK)
                    {
                        var itemdate = uitree.Selector.SelectionTreeDataNode;
                        var objectkeydate = itemdate.ToList();

                        List<UiObjectIdentity> uiobjkey=new List<UiObjectIdentity>();
                        foreach (UiTreeDataNode testObj in objectkeydate)
                        {
                            uiobjkey.Add(new UiObjectIdentity(testObj.ObjectInfo.ObjectClassId, testObj.ObjectInfo.Id));
                        }
                        // The import window opens only when at least one device was picked, and it
                        // gets the current rows so their settings can be applied to the picked
                        // devices.
                        if (uiobjkey.Count > 0)
                        {
                            BatchImprotPointWin ip = new BatchImprotPointWin(uiobjkey, com, m_GeneralDevicePointData,true);
                            ip.Header = MultiLanguageHelper.GetMultiLanguage("BatchEditDevicePointControl.BatchDevicePoint", this);
                            ip.Width = 700;
                            ip.Height = 500;
                            ip.ShowDialog(null, false, false);
                        }
                    }
                }, false, false);
        }
    }
}
