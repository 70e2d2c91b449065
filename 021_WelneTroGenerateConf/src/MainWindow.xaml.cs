/*
 * Edits device configurations and their point tables. Configurations come from Conf_Manager when
 * the window loads and fill the list box. Selecting one copies its settings into the window's
 * dependency properties and its points into DevicePoints, which the grid shows sorted by Index.
 * CacheItem writes the window's edits back into selectedConf before the selection changes or a
 * save runs, and Save passes configurations and points to Conf_Manager and Point_Manager. Context
 * menus on the list box and the grid add, copy, delete, save and renumber entries, and StaticCMD
 * turns the current settings and points into register ranges grouped by command.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using VCom.Windows;
using VCom.Windows.UiDataGridViewControl;
using System.Windows.Media;
using System.Collections.Specialized;

namespace WelneTro.GenerateConf
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        #region 依赖属性

        /// <summary>
        /// 设备型号
        /// </summary>
        public int Mode
        {
            get
            {
                return (int)GetValue(ModeProperty);
            }
            set
            {
                SetValue(ModeProperty, value);
            }
        }
        /// <summary>
        /// Mode is the identity the code relies on. The add handler rejects a new mode already used
        /// by a conf, and Save copies the window's fields into a conf only when selectedConf.Mode
        /// equals that conf's Mode.
        /// </summary>
        public static readonly DependencyProperty ModeProperty =
           DependencyProperty.Register("Mode", typeof(int), typeof(MainWindow),
           new UIPropertyMetadata(0));

        /// <summary>
        /// 设备配置名称（也是设备名称）
        /// </summary>
        public string ConfName
        {
            get
            {
                return (string)GetValue(ConfNameProperty);
            }
            set
            {
                SetValue(ConfNameProperty, value);
            }
        }
        /// <summary>
        /// ConfName also names the saved files: when Save copies the window's fields into a conf it
        /// sets XMLFile and XLSFile to ConfName plus ".xml" and ".xls".
        /// </summary>
        public static readonly DependencyProperty ConfNameProperty =
           DependencyProperty.Register("ConfName", typeof(string), typeof(MainWindow),
           new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// XML文件存放路径
        /// </summary>
        public string XMLFile
        {
            get
            {
                return (string)GetValue(XMLFileProperty);
            }
            set
            {
                SetValue(XMLFileProperty, value);
            }
        }
        public static readonly DependencyProperty XMLFileProperty =
           DependencyProperty.Register("XMLFile", typeof(string), typeof(MainWindow),
           new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// XLS文件存放路径
        /// </summary>
        public string XLSFile
        {
            get
            {
                return (string)GetValue(XLSFileProperty);
            }
            set
            {
                SetValue(XLSFileProperty, value);
            }
        }
        public static readonly DependencyProperty XLSFileProperty =
           DependencyProperty.Register("XLSFile", typeof(string), typeof(MainWindow),
           new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// 版本号
        /// </summary>
        public int VersionPoint
        {
            get
            {
                return (int)GetValue(VersionPointProperty);
            }
            set
            {
                SetValue(VersionPointProperty, value);
            }
        }
        /// <summary>
        /// VersionPoint and SubAddressOffset only travel between the window and a conf, through the
        /// selection handler, CacheItem, Save and the add and copy handlers; nothing else in this
        /// window computes with them.
        /// </summary>
        public static readonly DependencyProperty VersionPointProperty =
           DependencyProperty.Register("VersionPoint", typeof(int), typeof(MainWindow),
           new UIPropertyMetadata(0));

        /// <summary>
        /// 子地址偏移
        /// </summary>
        public int SubAddressOffset
        {
            get
            {
                return (int)GetValue(SubAddressOffsetProperty);
            }
            set
            {
                SetValue(SubAddressOffsetProperty, value);
            }
        }
        /// <summary>
        /// Default 0, like the other integer settings, until a conf is selected or added and its
        /// value is copied in.
        /// </summary>
        public static readonly DependencyProperty SubAddressOffsetProperty =
           DependencyProperty.Register("SubAddressOffset", typeof(int), typeof(MainWindow),
           new UIPropertyMetadata(0));

        /// <summary>
        /// 设备点集合
        /// </summary>
        public ObservableCollection<Point> DevicePoints
        {
            get
            {
                return (ObservableCollection<Point>)GetValue(DevicePointsProperty);
            }
            set
            {
                SetValue(DevicePointsProperty, value);
            }
        }
        /// <summary>
        /// The default is null, and the constructor's Sort call creates the one collection the
        /// window uses. Later code clears and refills that instance instead of replacing it, so the
        /// Index sort on its default view and the CollectionChanged subscription stay attached.
        /// </summary>
        public static readonly DependencyProperty DevicePointsProperty =
           DependencyProperty.Register("DevicePoints", typeof(ObservableCollection<Point>), typeof(MainWindow),
           new UIPropertyMetadata(null));

        /// <summary>
        /// 写保护寄存器地址
        /// </summary>
        public int WriteProtectionAddress
        {
            get
            {
                return (int)GetValue(WriteProtectionAddressProperty);
            }
            set
            {
                SetValue(WriteProtectionAddressProperty, value);
            }
        }
        /// <summary>
        /// StaticCMD adds 40000 to this value to get a register address, so an address of 5 is
        /// recorded from 40005.
        /// </summary>
        public static readonly DependencyProperty WriteProtectionAddressProperty =
           DependencyProperty.Register("WriteProtectionAddress", typeof(int), typeof(MainWindow),
           new UIPropertyMetadata(0));

        /// <summary> 
        /// 写保护寄存器地址数量
        /// </summary>
        public int WriteProtectionAddressCount
        {
            get
            {
                return (int)GetValue(WriteProtectionAddressCountProperty);
            }
            set
            {
                SetValue(WriteProtectionAddressCountProperty, value);
            }
        }
        /// <summary>
        /// When this is zero or less, StaticCMD records no write protection range. A positive count
        /// spans that many registers from the address under commands 3, 6 and 16.
        /// </summary>
        public static readonly DependencyProperty WriteProtectionAddressCountProperty =
           DependencyProperty.Register("WriteProtectionAddressCount", typeof(int), typeof(MainWindow),
           new UIPropertyMetadata(0));

        /// <summary>
        /// 写保护命令
        /// </summary>
        public int WriteProtectionCommand
        {
            get
            {
                return (int)GetValue(WriteProtectionCommandProperty);
            }
            set
            {
                SetValue(WriteProtectionCommandProperty, value);
            }
        }
        public static readonly DependencyProperty WriteProtectionCommandProperty =
           DependencyProperty.Register("WriteProtectionCommand", typeof(int), typeof(MainWindow),
           new UIPropertyMetadata(0));

        /// <summary>
        /// 写保护数据
        /// </summary>
        public string WriteProtectionData
        {
            get
            {
                return (string)GetValue(WriteProtectionDataProperty);
            }
            set
            {
                SetValue(WriteProtectionDataProperty, value);
            }
        }
        public static readonly DependencyProperty WriteProtectionDataProperty =
           DependencyProperty.Register("WriteProtectionData", typeof(string), typeof(MainWindow),
           new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// 是否可以设备远程重启
        /// </summary>
        public bool CanRestart
        {
            get
            {
                return (bool)GetValue(CanRestartProperty);
            }
            set
            {
                SetValue(CanRestartProperty, value);
            }
        }
        /// <summary>
        /// When true, StaticCMD records register 40018 under commands 3, 6 and 16.
        /// </summary>
        public static readonly DependencyProperty CanRestartProperty =
           DependencyProperty.Register("CanRestart", typeof(bool), typeof(MainWindow),
           new UIPropertyMetadata(false));

        /// <summary>
        /// 远程重启寄存器地址
        /// </summary>
        public int RestartAddress
        {
            get
            {
                return (int)GetValue(RestartAddressProperty);
            }
            set
            {
                SetValue(RestartAddressProperty, value);
            }
        }
        public static readonly DependencyProperty RestartAddressProperty =
           DependencyProperty.Register("RestartAddress", typeof(int), typeof(MainWindow),
           new UIPropertyMetadata(0));

        /// <summary>
        /// 是否可以设远程恢复出厂设置
        /// </summary>
        public bool CanRestore
        {
            get
            {
                return (bool)GetValue(CanRestoreProperty);
            }
            set
            {
                SetValue(CanRestoreProperty, value);
            }
        }
        /// <summary>
        /// When true, StaticCMD records register 40015 under commands 3, 6 and 16, the same way
        /// CanRestart does for 40018.
        /// </summary>
        public static readonly DependencyProperty CanRestoreProperty =
           DependencyProperty.Register("CanRestore", typeof(bool), typeof(MainWindow),
           new UIPropertyMetadata(false));

        /// <summary>
        /// 远程恢复出厂设置
        /// </summary>
        public int RestoreAddress
        {
            get
            {
                return (int)GetValue(RestoreAddressProperty);
            }
            set
            {
                SetValue(RestoreAddressProperty, value);
            }
        }
        public static readonly DependencyProperty RestoreAddressProperty =
           DependencyProperty.Register("RestoreAddress", typeof(int), typeof(MainWindow),
           new UIPropertyMetadata(0));

        /// <summary>
        /// 设备配置集合
        /// </summary>
        public ObservableCollection<Conf> DeviceConfs
        {
            get
            {
                return (ObservableCollection<Conf>)GetValue(DeviceConfsProperty);
            }
            set
            {
                SetValue(DeviceConfsProperty, value);
            }
        }
        /// <summary>
        /// Stays null until MainWindow_Loaded assigns the collection returned by
        /// Conf_Manager.GetConf. The add and copy handlers query it with LINQ for duplicate names
        /// and modes.
        /// </summary>
        public static readonly DependencyProperty DeviceConfsProperty =
           DependencyProperty.Register("DeviceConfs", typeof(ObservableCollection<Conf>), typeof(MainWindow),
           new UIPropertyMetadata(null));

        /// <summary>
        /// 设备点列表选择状态
        /// </summary>
        public string SelectionStatus
        {
            get
            {
                return (string)GetValue(SelectionStatusProperty);
            }
            set
            {
                SetValue(SelectionStatusProperty, value);
            }
        }
        /// <summary>
        /// dgvDeviceList_SelectionChanged sets this text, for example 当前选择【3】项 when three rows are
        /// selected.
        /// </summary>
        public static readonly DependencyProperty SelectionStatusProperty =
          DependencyProperty.Register("SelectionStatus", typeof(string), typeof(MainWindow),
          new UIPropertyMetadata(""));

        #endregion

        /// <summary>
        /// The conf whose values are currently shown in the window's properties. CacheItem writes
        /// edits back into it, and when it is null those edits have no target. The add handler
        /// clears it on purpose so the new values are not written into the previous conf.
        /// </summary>
        private Conf selectedConf = null;

        /// <summary>
        /// The constructor only builds the controls and the point collection. Context menus, grid
        /// events and the conf list are set up later in the Loaded handler.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            // Creates DevicePoints and its sort order. Nothing else creates the collection, so the
            // rest of the window depends on this call.
            Sort();

            // Menus and grid handlers are attached on Loaded, when dgvDeviceList and m_listBoxConf
            // have been built by InitializeComponent.
            this.Loaded += MainWindow_Loaded;
        }

        /// <summary>
        /// 窗体加载
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler removes itself first, so the menus and handlers below are attached only
            // once even if WPF raises Loaded again.
            this.Loaded -= MainWindow_Loaded;
            string message = string.Empty;
            // WarnMessageBox ignores blank text, so this call with an empty message shows no
            // dialog.
            WarnMessageBox(message);

            m_listBoxConf.ContextMenu = CreateContextMenu();
            dgvDeviceList.ContextMenu = CreateGridContextMenu();

            // CellEditEnding copies an edited value to the other selected rows. PreviewMouseDown
            // commits pending row edits when the click lands on a TabItem inside the grid.
            dgvDeviceList.CellEditEnding += new EventHandler<DataGridCellEditEndingEventArgs>(dgvDeviceList_CellEditEnding);
            dgvDeviceList.PreviewMouseDown += new MouseButtonEventHandler(dgvDeviceList_PreviewMouseDown);

            // GetConf reports problems through the ref message instead of throwing. The message is
            // shown right after, and only if it is not blank.
            DeviceConfs = Conf_Manager.GetConf(ref message);
            WarnMessageBox(message);
        }

        #region 排序规则

        /// <summary>
        /// 由小到大排序规则
        /// </summary>
        private void Sort()
        {
            // The null check means a second call keeps the existing collection, its points and its
            // handler instead of starting over.
            if (DevicePoints == null)
            {
                DevicePoints = new ObservableCollection<Point>();
                DevicePoints.CollectionChanged += new NotifyCollectionChangedEventHandler(DevicePoints_CollectionChanged);
                // The sort is set on the default view, not on the collection. DevicePoints keeps
                // its insertion order, while anything using the default view lists points by
                // ascending Index.
                ICollectionView view = CollectionViewSource.GetDefaultView(DevicePoints);
                view.SortDescriptions.Add(new SortDescription("Index", ListSortDirection.Ascending));
            }
        }

        #endregion

        #region 点位表提交缓存

        /// <summary>
        /// 设备点表DataGrid窗体鼠标左键时提交未提交项
        /// </summary>
        private void dgvDeviceList_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // OriginalSource is the deepest element that was hit, such as a text element inside a
            // header, so the search walks up from there.
            var ele = e.OriginalSource as DependencyObject;
            if (IsUnderTabHeader(ele)) //仅切换点表时提交
            {
                // Passing the grid itself makes CommitTables match the DataGrid at once and commit
                // its current row without searching any deeper.
                CommitTables(dgvDeviceList);
            }
        }

        /// <summary>
        /// 判断是否是在TabHeader上
        /// </summary>
        private bool IsUnderTabHeader(DependencyObject control)
        {
            // Recursive walk up the visual tree. It returns true at the first TabItem found among
            // the element and its ancestors, and false once GetParent returns null above the root.
            if (control is TabItem)
            {
                return true;
            }
            DependencyObject parent = VisualTreeHelper.GetParent(control);
            if (parent is null)
            {
                return false;
            }
            return IsUnderTabHeader(parent);
        }

        /// <summary>
        /// 若存在TabControl则提交内部的DataGrid表
        /// </summary>
        private void CommitTables(DependencyObject control)
        {
            // Depth-first search down the visual tree. In each branch it stops at the first
            // DataGrid it finds and does not look inside that grid.
            if (control is DataGrid)
            {
                DataGrid grid = control as DataGrid;
                // Row unit with exitEditingMode set to true commits every pending cell edit in the
                // current row and leaves edit mode.
                grid.CommitEdit(DataGridEditingUnit.Row, true);
                return;
            }
            // Non-grid elements are searched child by child, so every DataGrid nested below the
            // starting element gets committed.
            int count = VisualTreeHelper.GetChildrenCount(control);
            for (int i = 0; i < count; i++)
            {
                CommitTables(VisualTreeHelper.GetChild(control, i));
            }
        }

        #endregion

        #region 提提示信息

        /// <summary>
        /// 警告信息提示
        /// </summary>
        /// <param name="message">英文的错误信息</param>
        private void WarnMessageBox(string message)
        {
            // Blank or whitespace messages are ignored, so callers can pass the ref message from
            // every manager call without checking it first.
            if (!string.IsNullOrWhiteSpace(message))
            {
                // The message is shown after the fixed prefix 操作失败，, and the null second argument
                // is passed straight to UiMessageBox.
                UiMessageBox.ShowDialog("操作失败，" + message, null);
            }
        }

        #endregion

        #region DataGrid修改单元格实现多选后同时修改

        /// <summary>
        /// 设备点表DataGrid中的CellEdit处理事件，完成同一行修改后提交值到其他选中的行单元格
        /// </summary>
        private void dgvDeviceList_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // DisplayIndex is the column's current on-screen position, so if the columns are
            // reordered a different column becomes the one left out.
            if (e.Column.DisplayIndex == 0) //无须修改第一列工号
            {
                return;
            }

            // In display mode the cells hold TextBlocks, so a TextBox found anywhere in the row
            // means a text cell is being edited. If there is none, the ComboBox branch below runs.
            var txt = GetVisualChild<TextBox>(e.Row);
            if (txt is not null)
            {
                // The text is read from the editor itself, because at CellEditEnding the new value
                // has not yet been written to the bound Point.
                string newText = txt.Text;
                foreach (var os in dgvDeviceList.SelectedItems)
                {
                    var row = os as Point;
                    // With virtualization, rows scrolled out of view may have no container.
                    // UpdateLayout is followed by a second lookup, and a row that still has none
                    // is skipped.
                    var rw = dgvDeviceList.ItemContainerGenerator.ContainerFromItem(row) as DataGridRow;
                    if (rw is null)
                    {
                        dgvDeviceList.UpdateLayout();
                        rw = dgvDeviceList.ItemContainerGenerator.ContainerFromItem(row) as DataGridRow;
                    }

                    if (rw is not null)
                    {
                        var cell = GetDataGridCell(rw, e.Column.DisplayIndex);
                        if (cell is not null)
                        {
                            // The value goes only to cells that contain a TextBlock, and only when
                            // the edit is committed. A cancelled edit leaves every selected row as
                            // it was.
                            var clock = GetVisualChild<TextBlock>(cell);
                            if (clock is not null && e.EditAction == DataGridEditAction.Commit)
                            {
                                // A committed value is written to each selected point through the column's binding.
                                e.Column.OnPastingCellClipboardContent(row, newText);
                            }
                        }
                    }
                }
            }
            else //编辑（可能存在：多个连续单元格同时选中）且已提交的第一个Cell修改实体值
            {
                // A ComboBox in the row marks a combo cell being edited. Its displayed text is
                // used as the value for the other selected rows.
                var cbx = GetVisualChild<ComboBox>(e.Row);
                if (cbx is not null)
                {
                    var obj = cbx.Text;
                    if (obj is null)
                    {
                        return;
                    }

                    // This branch writes straight to each cell's TextBlock.Text instead of going
                    // through the column, and it does not check EditAction.
                    foreach (var os in dgvDeviceList.SelectedItems)
                    {
                        var row = os as Point;
                        var rw = dgvDeviceList.ItemContainerGenerator.ContainerFromItem(row) as DataGridRow;
                        if (rw is null)
                        {
                            dgvDeviceList.UpdateLayout();
                            rw = dgvDeviceList.ItemContainerGenerator.ContainerFromItem(row) as DataGridRow;
                        }

                        if (rw is not null)
                        {
                            var cell = GetDataGridCell(rw, e.Column.DisplayIndex);
                            if (cell is not null)
                            {
                                var clock = GetVisualChild<TextBlock>(cell);
                                if (clock is not null)
                                {
                                    clock.Text = obj.ToString();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the cell of a DataGridRow
        /// </summary>
        private DataGridCell GetDataGridCell(DataGridRow row, int columnIndex)
        {
            // Finds the cell by column position in the row's cells presenter. If virtualization
            // has not created it yet, the grid scrolls toward the row and column and tries once
            // more, so the result can still be null.
            if (row is not null)
            {
                var presenter = GetVisualChild<DataGridCellsPresenter>(row);
                var cell = (DataGridCell)(presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex));
                if (cell is null)
                {
                    dgvDeviceList.ScrollIntoView(row, dgvDeviceList.Columns[columnIndex]);
                    cell = (DataGridCell)(presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex));
                }
                return cell;
            }
            else
            {
                // A null row gets a new DataGridCell that belongs to no grid, not null. Callers
                // that check for null therefore receive an object that is not shown anywhere.
                return new DataGridCell();
            }
        }

        /// <summary>
        /// 查找控件子控件
        /// </summary>
        public T GetVisualChild<T>(Visual parent) where T : Visual
        {
            // Depth-first, pre-order search. Each child is tested and then its whole subtree
            // before the next sibling, so the first match in that order wins, and the result is
            // null when there is none.
            T child = default(T);
            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                var v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child is null)
                {
                    // Recursion reaches elements at any depth, so a match inside a nested template
                    // counts the same as a direct child.
                    child = GetVisualChild<T>(v); //继续在子控件中查找
                }
                if (child is not null)
                {
                    break;
                }
            }

            return child;
        }

        #endregion

        #region ListBoxConf右键菜单

        /// <summary>
        /// 当前ListBoxConf创建右键菜单
        /// </summary>
        private ContextMenu CreateContextMenu()
        {
            // Each item's Tag is the key item_Click compares against. The Chinese labels can
            // change freely, but the tags add, copy, delelte, save and saveAll must match the
            // handler's strings exactly.
            ContextMenu contexMenu = new ContextMenu();
            MenuItem item = new MenuItem();
            item.Header = "添加";
            item.Tag = "add";
            item.Click += item_Click;
            contexMenu.Items.Add(item);

            item = new MenuItem();
            item.Header = "复制添加";
            item.Tag = "copy";
            item.Click += item_Click;
            contexMenu.Items.Add(item);

            item = new MenuItem();
            item.Header = "删除";
            item.Tag = "delelte";
            item.Click += item_Click;
            contexMenu.Items.Add(item);

            Separator separator = new Separator();
            contexMenu.Items.Add(separator);

            item = new MenuItem();
            item.Header = "保存此设备修改";
            item.Tag = "save";
            item.Click += item_Click;
            contexMenu.Items.Add(item);

            item = new MenuItem();
            item.Header = "保存所有修改";
            item.Tag = "saveAll";
            item.Click += item_Click;
            contexMenu.Items.Add(item);

            return contexMenu;
        }

        /// <summary>
        /// ListBoxConf右键菜单Item处理
        /// </summary>
        private void item_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem is not null)
            {
                // Every item built by CreateContextMenu has a Tag, so ToString here always has a
                // value to work on.
                string tag = menuItem.Tag.ToString();

                #region 添加

                // The comparison is case-sensitive, so "Add" would not select this branch.
                if (string.Compare(tag, "add", false) == 0)
                {
                    AddWindow win = new AddWindow(false);
                    // The callback runs when the dialog's state changes. It does any work only
                    // when win.DialogResult is OK, so a cancelled dialog changes nothing.
                    win.ShowDialog((object obj, UiWindowStateChangedEventArgs win_e) =>
                    {
                        if (win.DialogResult == VCom.Windows.DialogResult.OK)
                        {
                            try
                            {
                                string tempName = win.ConfName;
                                string tempMode = win.Mode;

                                var reName = from q in DeviceConfs
                                             where q.ConfName == tempName
                                             select q;
                                // Names must be unique across DeviceConfs and are compared
                                // exactly. A duplicate shows a message and nothing is added.
                                if (reName.Count() > 0)
                                {
                                    UiMessageBox.ShowDialog("设备名称重复，请重新输入", null);
                                    return;
                                }

                                // The comparison is between strings, so the dialog text must match
                                // Mode.ToString() exactly to count as a duplicate. For example,
                                // "7" matches mode 7 but "07" does not.
                                var reMode = from q in DeviceConfs
                                             where q.Mode.ToString() == tempMode
                                             select q;
                                if (reMode.Count() > 0)
                                {
                                    UiMessageBox.ShowDialog("设备型号重复，请重新输入", null);
                                    return;
                                }

                                Conf conf = new Conf();
                                conf.ConfName = tempName;
                                // Convert.ToInt32 throws on text that is not a number. The empty
                                // catch then ends the add with no message, before any window state
                                // has changed.
                                conf.Mode = Convert.ToInt32(tempMode);
                                conf.XMLFile = tempName + ".xml";
                                conf.XLSFile = tempName + ".xls";

                                // CacheItem saves the edits of the previously selected conf first.
                                // Clearing selectedConf afterwards stops the next CacheItem, run
                                // by the selection change below, from writing the new name and
                                // mode into that old conf.
                                CacheItem();
                                selectedConf = null;
                                //暂缓添加，缓存到 ConfName、Mode 属性
                                ConfName = tempName;
                                Mode = Convert.ToInt32(tempMode);
                                //添加之后再缓存到新配置
                                VersionPoint = conf.VersionPoint;
                                SubAddressOffset = conf.SubAddressOffset;
                                WriteProtectionAddress = conf.WriteProtectionAddress;
                                WriteProtectionAddressCount = conf.WriteProtectionAddressCount;
                                WriteProtectionCommand = conf.WriteProtectionCommand;
                                WriteProtectionData = conf.WriteProtectionData;
                                CanRestart = conf.CanRestart;
                                RestartAddress = conf.RestartAddress;
                                CanRestore = conf.CanRestore;
                                RestoreAddress = conf.RestoreAddress;

                                // The conf is added before it is selected, so the selection change
                                // finds it in the list and loads it into the window.
                                DeviceConfs.Add(conf);

                                m_listBoxConf.SelectedValue = Mode;
                                // The conf just added is always the last element, which is why the
                                // last index is scrolled into view.
                                m_listBoxConf.ScrollIntoView(DeviceConfs[DeviceConfs.Count - 1]);
                                m_listBoxConf.SelectedItem = conf;
                            }
                            catch
                            { }
                        }
                    });
                }
                #endregion

                #region 复制

                else if (string.Compare(tag, "copy", false) == 0)
                {
                    try
                    {
                        // Copying needs a selected conf. With none, the menu item does nothing and
                        // no dialog opens.
                        Conf con = m_listBoxConf.SelectedItem as Conf;
                        if (con is not null)
                        {
                            AddWindow win = new AddWindow(true);
                            win.ShowDialog((object obj, UiWindowStateChangedEventArgs win_e) =>
                            {
                                if (win.DialogResult == VCom.Windows.DialogResult.OK)
                                {
                                    // Only the mode comes from the dialog. The name is built from
                                    // the source conf's name, not read from the dialog.
                                    string tempName = con.ConfName;
                                    int tempMode = Convert.ToInt32(win.Mode);

                                    // The copy takes the source name plus "-副本", repeated until
                                    // the name is unused, and the mode
                                    // entered in the dialog. Its points are cloned field by field,
                                    // so editing the copy leaves the source's Point objects
                                    // untouched.
                                    string newName = tempName + "-副本";
                                    // For a source named Pump when Pump-副本 already exists, the
                                    // loop checks Pump-副本, finds it taken, and settles on
                                    // Pump-副本-副本.
                                    while (DeviceConfs.Any(q => q.ConfName == newName))
                                    {
                                        newName += "-副本";
                                    }
                                    int newMode = tempMode;

                                    Conf conf = new Conf();
                                    conf.ConfName = newName;
                                    conf.Mode = newMode;
                                    conf.XMLFile = newName + ".xml";
                                    conf.XLSFile = newName + ".xls";
                                    conf.VersionPoint = con.VersionPoint;
                                    conf.SubAddressOffset = con.SubAddressOffset;
                                    conf.WriteProtectionAddress = con.WriteProtectionAddress;
                                    conf.WriteProtectionAddressCount = con.WriteProtectionAddressCount;
                                    conf.WriteProtectionCommand = con.WriteProtectionCommand;
                                    conf.WriteProtectionData = con.WriteProtectionData;
                                    conf.CanRestart = con.CanRestart;
                                    conf.RestartAddress = con.RestartAddress;
                                    conf.CanRestore = con.CanRestore;
                                    conf.RestoreAddress = con.RestoreAddress;

                                    // The window's fields take the copied settings now, before the
                                    // copy is selected, while selectedConf still refers to the
                                    // previously selected conf.
                                    VersionPoint = conf.VersionPoint;
                                    SubAddressOffset = conf.SubAddressOffset;
                                    WriteProtectionAddress = conf.WriteProtectionAddress;
                                    WriteProtectionAddressCount = conf.WriteProtectionAddressCount;
                                    WriteProtectionCommand = conf.WriteProtectionCommand;
                                    WriteProtectionData = conf.WriteProtectionData;
                                    CanRestart = conf.CanRestart;
                                    RestartAddress = conf.RestartAddress;
                                    CanRestore = conf.CanRestore;
                                    RestoreAddress = conf.RestoreAddress;

                                    ObservableCollection<Point> points = new ObservableCollection<Point>();
                                    foreach (var p in con.Points)
                                    {
                                        Point point = new Point();
                                        point.Address = p.Address;
                                        point.Area = p.Area;
                                        point.Bit = p.Bit;
                                        point.Count = p.Count;
                                        point.Decimal = p.Decimal;
                                        point.Description = p.Description;
                                        point.DeviceType = p.DeviceType;
                                        point.Direction = p.Direction;
                                        point.DirectionText = p.DirectionText;
                                        point.DirectionValues = p.DirectionValues;
                                        point.DisplayType = p.DisplayType;
                                        point.DisplayTypeText = p.DisplayTypeText;
                                        point.DisplayTypeValues = p.DisplayTypeValues;
                                        // Index is copied unchanged, so the copied point table
                                        // keeps the source's numbering and sort order.
                                        point.Index = p.Index;
                                        point.IsAutoUpload = p.IsAutoUpload;
                                        point.IsAutoUploadText = p.IsAutoUploadText;
                                        point.IsAutoUploadValues = p.IsAutoUploadValues;
                                        point.IsSupportHideText = p.IsSupportHideText;
                                        point.IsSupportHide = p.IsSupportHide;
                                        point.IsSupportHideValues = p.IsSupportHideValues;
                                        point.ConversionType = p.ConversionType;
                                        point.IsReverseText = p.IsReverseText;
                                        point.IsWriteProtection = p.IsWriteProtection;
                                        point.IsWriteProtectionText = p.IsWriteProtectionText;
                                        point.IsWriteProtectionValues = p.IsWriteProtectionValues;
                                        point.MaxValue = p.MaxValue;
                                        point.MinValue = p.MinValue;
                                        point.PointName = p.PointName;
                                        point.PointType = p.PointType;
                                        point.PointTypeText = p.PointTypeText;
                                        point.PointTypeValues = p.PointTypeValues;
                                        point.ReadCommand = p.ReadCommand;
                                        point.ReverseValues = p.ReverseValues;
                                        point.SaveTimeSpan = p.SaveTimeSpan;
                                        point.SubDeviceType = p.SubDeviceType;
                                        point.Type = p.Type;
                                        point.TypeValues = p.TypeValues;
                                        point.Unit = p.Unit;
                                        point.Value = p.Value;
                                        point.ValueLength = p.ValueLength;
                                        point.WriteMultipleCommand = p.WriteMultipleCommand;
                                        point.WriteSingleCommand = p.WriteSingleCommand;
                                        point.Ratio = p.Ratio;
                                        points.Add(point);
                                    }
                                    // The clones are attached before the conf is added and
                                    // selected. The selection handler then takes the branch for
                                    // existing points and shows these clones instead of reading
                                    // files named after the copy.
                                    conf.Points = points;

                                    DeviceConfs.Add(conf);
                                    m_listBoxConf.SelectedValue = Mode;
                                    m_listBoxConf.ScrollIntoView(DeviceConfs[DeviceConfs.Count - 1]);

                                    m_listBoxConf.SelectedItem = conf;
                                }
                            });

                        }
                    }
                    catch
                    { }
                }

                #endregion

                #region 删除

                else if (string.Compare(tag, "delelte", false) == 0)
                {
                    // With no conf selected, the handler returns before any confirmation is shown.
                    if (m_listBoxConf.SelectedItems == null || m_listBoxConf.SelectedItems.Count <= 0)
                    {
                        return;
                    }

                    string text = "确定要删除选中的设备吗？";
                    string header = "提示";
                    UiMessageButtons button = UiMessageButtons.OKCancel;

                    // The callback receives the button the user chose, and deletion happens only
                    // on OK.
                    UiMessageBox.OKAndCanelEvenTreatment treatment = new UiMessageBox.OKAndCanelEvenTreatment((ret) =>
                        {
                            if (ret == VCom.Windows.DialogResult.OK)
                            {
                                // The selected confs are copied into a list first, because
                                // removing them from DeviceConfs changes
                                // m_listBoxConf.SelectedItems while it would still be looped over.
                                List<Conf> selectedConfs = new List<Conf>();
                                foreach (var item in m_listBoxConf.SelectedItems)
                                {
                                    var conf = item as Conf;
                                    if (conf is not null)
                                    {
                                        selectedConfs.Add(conf);
                                    }
                                }

                                // Each conf is taken out of the list and then its files are
                                // deleted. Delete reports each step's problem separately and does
                                // not stop this loop.
                                foreach (var conf in selectedConfs)
                                {
                                    DeviceConfs.Remove(conf);
                                    //直接删除所有文件
                                    Delete(conf);
                                }
                            }
                        });
                    UiMessageBox.ShowDialog(text, header, button, treatment);
                }

                #endregion

                #region 保存选中项
                else if (string.Compare(tag, "save", false) == 0)
                {
                    UiMessageBox.OKAndCanelEvenTreatment treatment = null;
                    if (m_listBoxConf.SelectedItem == null)
                    {
                        return;
                    }

                    // If the selected item is not a Conf, nothing is shown and nothing is saved.
                    var conf = m_listBoxConf.SelectedItem as Conf;
                    if (conf is not null)
                    {
                        string text = "将会覆盖此设备原来文件，确定保存吗？";
                        string header = "提示";
                        UiMessageButtons button = UiMessageButtons.OKCancel;

                        treatment = delegate (VCom.Windows.DialogResult ret)
                        {
                            if (ret == VCom.Windows.DialogResult.OK)
                            {
                                // CacheItem first moves the window's current edits into
                                // selectedConf, including a new snapshot of DevicePoints as its
                                // Points, so Save writes what is on screen.
                                CacheItem();
                                // Save returns the result of the point write only. A failed conf
                                // write shows up only through the warning box inside Save and does
                                // not stop the success message.
                                bool rel = Save(conf);
                                if (rel)
                                {
                                    UiMessageBox.ShowDialog("保存成功");
                                }
                            }
                        };
                        UiMessageBox.ShowDialog(text, header, button, treatment);
                    }
                }
                #endregion

                #region 保存所有
                else if (string.Compare(tag, "saveAll", false) == 0)
                {
                    UiMessageBox.OKAndCanelEvenTreatment treatment = null;
                    // An empty list skips the confirmation entirely.
                    if (m_listBoxConf.Items.Count <= 0)
                    {
                        return;
                    }

                    string text = "将会覆盖原来所有设备相关配置文件，确定保存吗？";
                    string header = "提示";
                    UiMessageButtons button = UiMessageButtons.OKCancel;

                    treatment = delegate (VCom.Windows.DialogResult ret)
                        {
                            if (ret == VCom.Windows.DialogResult.OK)
                            {
                                // The edits are cached once, before the loop, so the conf being
                                // shown goes to disk with its latest values.
                                CacheItem();
                                bool rel = true;
                                // Confs are saved in list order. The first one whose point write
                                // fails ends the loop, the confs after it are not saved, and no
                                // success message appears.
                                foreach (var item in m_listBoxConf.Items)
                                {
                                    var conf = item as Conf;
                                    if (conf is not null)
                                    {
                                        rel = Save(conf);
                                        if (!rel)
                                        {
                                            break;
                                        }
                                    }
                                }
                                // rel keeps the result of the last Save attempted. It is still
                                // true when the list holds no Conf items.
                                if (rel)
                                {
                                    UiMessageBox.ShowDialog("保存成功");
                                }
                            }
                        };

                    UiMessageBox.ShowDialog(text, header, button, treatment);
                }
                #endregion
            }
        }

        #endregion

        #region DataGridDevice右键菜单

        /// <summary>
        /// DataGridDevice（方法内设置为dgvDeviceList）创建右键菜单
        /// </summary>
        private ContextMenu CreateGridContextMenu()
        {
            // The tags drive grid_item_Click. The four plain copy variants are told apart by
            // substrings, "(n" for asking for a repeat count and "Ensure Index ASC" for shifting
            // indices, while copy(insert) has its own branch.
            ContextMenu contexMenu = new ContextMenu();
            MenuItem item = new MenuItem();
            item.Header = "添加";
            item.Tag = "add";
            item.Click += grid_item_Click;
            contexMenu.Items.Add(item);

            item = new MenuItem();
            item.Header = "复制";
            item.Tag = "copy";
            item.Click += grid_item_Click;
            contexMenu.Items.Add(item);

            item = new MenuItem();
            item.Header = "复制插入";
            item.Tag = "copy(insert)";
            item.Click += grid_item_Click;
            contexMenu.Items.Add(item);

            item = new MenuItem();
            item.Header = "复制n次";
            item.Tag = "copy(n)";
            item.Click += grid_item_Click;
            contexMenu.Items.Add(item);

            item = new MenuItem();
            item.Header = "复制(确保索引递增)";
            item.Tag = "copy(Ensure Index ASC)";
            item.Click += grid_item_Click;
            contexMenu.Items.Add(item);

            item = new MenuItem();
            item.Header = "复制n次(确保索引递增)";
            item.Tag = "copy(n Ensure Index ASC)";
            item.Click += grid_item_Click;
            contexMenu.Items.Add(item);

            item = new MenuItem();
            item.Header = "删除";
            item.Tag = "delelte";
            item.Click += grid_item_Click;
            contexMenu.Items.Add(item);


            Separator separator = new Separator();
            contexMenu.Items.Add(separator);

            item = new MenuItem();
            item.Header = "[点索引] 递增";
            item.Tag = "pointAscending";
            item.Click += grid_item_Click;
            contexMenu.Items.Add(item);

            item = new MenuItem();
            item.Header = "[名称] 递增";
            item.Tag = "nameAscending";
            item.Click += grid_item_Click;
            contexMenu.Items.Add(item);

            item = new MenuItem();
            item.Header = "[寄存器地址] 递增";
            item.Tag = "addressAscending";
            item.Click += grid_item_Click;
            contexMenu.Items.Add(item);

            item = new MenuItem();
            item.Header = "[位] 递增";
            item.Tag = "bitAscending";
            item.Click += grid_item_Click;
            contexMenu.Items.Add(item);
            return contexMenu;
        }

        //获取正确的设备型号
        private int GetMode(int mode)
        {
            // Returns the smallest mode above the given one that no conf in DeviceConfs uses. With
            // modes 3, 4 and 6 taken, GetMode(3) tries 4, which is taken, and returns 5.
            int ret_mode = mode;
            bool flag = true;
            while (flag)
            {
                ret_mode++;
                var res = from i in DeviceConfs
                          where i.Mode == ret_mode
                          select i;
                if (res.Count() == 0)
                {
                    flag = false;
                }
            }
            return ret_mode;
        }

        /// <summary>
        /// 获取正确的设备点索引
        /// </summary>
        private int GenIndex(int index)
        {
            // Returns the smallest Index above the given one that no point in DevicePoints holds.
            // With indices 1, 2, 3 and 5, GenIndex(1) tries 2 and 3 and returns 4.
            int ret_index = index;
            bool flag = true;
            while (flag)
            {
                ret_index++;
                // Each try scans every point again, so the work grows with the number of points
                // times the number of taken indices that are skipped.
                var res = from i in DevicePoints
                          where i.Index == ret_index
                          select i;
                if (res.Count() == 0)
                {
                    flag = false;
                }
            }
            return ret_index;
        }

        /// <summary>
        /// 递增所有索引，用于确保没有索引冲突
        /// </summary>
        private int GenIndexASC(int index)
        {
            // Always returns index + 1. If a point already holds that value, the unbroken run of
            // indices starting there is moved up by one to free it. With indices 1, 2, 3 and 5,
            // GenIndexASC(1) moves 2 and 3 to 3 and 4, stops at 5, and returns 2.
            int ret_index = index;

            //判断下一个是否存在冲突
            ret_index++;
            // When no point holds index + 1, nothing moves and the slot is returned straight away.
            var coll0 = DevicePoints.Where(i => i.Index == ret_index);
            if (coll0.Count() > 0)
            {
                //遍历后续需要往后移
                bool flag = false;
                int curIndex = ret_index;
                // Walks the points in index order. The shift stops
                // at the first point after the match whose index is not the next in sequence.
                var ordered = DevicePoints.OrderBy(p => p.Index).ToList();
                for (int i = 0; i < ordered.Count; i++)
                {
                    if (!flag && ordered[i].Index == ret_index)
                    {
                        flag = true;
                    }

                    if (flag)
                    {
                        if (ordered[i].Index != curIndex)
                        {
                            break;
                        }
                        // ordered holds the same Point objects as DevicePoints, so this changes
                        // the real points. The sorted copy only fixes the walking order, so a
                        // value that was just raised is never visited again.
                        ordered[i].Index += 1;
                        curIndex++;
                    }
                }

            }

            return ret_index;
        }

        /// <summary>
        /// DataGridDevice右键菜单Item处理
        /// </summary>
        private void grid_item_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem is not null)
            {
                string tag = menuItem.Tag.ToString();
                #region 添加
                if (string.Compare(tag, "add", false) == 0)
                {
                    try
                    {
                        // The new point gets the first free index after the selected point's
                        // index, or after 0 when nothing is selected. Its other values are
                        // whatever a new Point starts with.
                        var dgItem = dgvDeviceList.SelectedItem as Point;

                        Point point = new Point();
                        if (dgItem is not null)
                        {
                            point.Index = GenIndex(dgItem.Index);
                        }
                        else
                        {
                            point.Index = GenIndex(0);
                        }
                        // The point is appended to the collection, and the last element is what
                        // gets scrolled into view and selected.
                        DevicePoints.Add(point);
                        dgvDeviceList.ScrollIntoView(DevicePoints[DevicePoints.Count - 1]);

                        dgvDeviceList.SelectedItem = point;
                    }
                    catch
                    { }
                }

                #endregion

                #region 复制

                else if (string.Compare(tag, "copy", false) == 0 || string.Compare(tag, "copy(n)", false) == 0 || string.Compare(tag, "copy(Ensure Index ASC)", false) == 0 || string.Compare(tag, "copy(n Ensure Index ASC)", false) == 0)
                {
                    try
                    {
                        var dgItem = dgvDeviceList.SelectedItem as Point;
                        if (dgItem is null)
                        {
                            return;
                        }

                        // isEnsureIndexAsc is true for both "Ensure Index ASC" tags. Tags
                        // containing "(n" ask for a repeat count and copy every selected point,
                        // while the others copy SelectedItem once.
                        bool isEnsureIndexAsc = tag.Contains("Ensure Index ASC");
                        if (tag.Contains("(n"))
                        {
                            InputCopyTimesDialog input = new InputCopyTimesDialog();
                            input.ShowDialog((object obj, UiWindowStateChangedEventArgs win_e) =>
                            {
                                if (input.DialogResult == VCom.Windows.DialogResult.OK)
                                {
                                    List<Point> copyPointList = new List<Point>();
                                    // The block to repeat is collected in SelectedItems order.
                                    // Copys treats the first of these points as the address base
                                    // and the last as the index base.
                                    foreach (var item in dgvDeviceList.SelectedItems)
                                    {
                                        var point = item as Point;
                                        if (point is not null)
                                        {
                                            copyPointList.Add(point);
                                        }
                                    }
                                    Copys(copyPointList, input.CopyTimes, isEnsureIndexAsc);
                                }
                            });
                        }
                        else
                        {
                            // A single copy with isInsert false appends the new point and selects
                            // it.
                            Copy(dgItem, 1, isEnsureIndexAsc, false);
                        }
                    }
                    catch
                    { }
                }
                else if (string.Compare(tag, "copy(insert)", false) == 0)
                {
                    try
                    {
                        var dgItem = dgvDeviceList.SelectedItem as Point;
                        if (dgItem is null)
                        {
                            return;
                        }
                        // An insert copy takes Index + 1 of the selected point and goes into the
                        // collection at that point's position.
                        Copy(dgItem, 1, false, true);
                    }
                    catch
                    { }
                }

                #endregion

                #region 删除

                else if (string.Compare(tag, "delelte", false) == 0)
                {
                    // The prompt appears whenever SelectedItems exists, even with no rows
                    // selected, in which case confirming removes nothing.
                    if (dgvDeviceList.SelectedItems is not null)
                    {
                        string text = "确定要删除选中的设备点吗？";
                        string header = "提示";
                        UiMessageButtons button = UiMessageButtons.OKCancel;

                        UiMessageBox.OKAndCanelEvenTreatment treatment = delegate (VCom.Windows.DialogResult ret)
                            {
                                if (ret == VCom.Windows.DialogResult.OK)
                                {
                                    // The selected points are copied out first, because each
                                    // removal from DevicePoints also changes the grid's
                                    // SelectedItems.
                                    List<Point> selectedPoints = new List<Point>();
                                    foreach (var item in dgvDeviceList.SelectedItems)
                                    {
                                        var point = item as Point;
                                        if (point is not null)
                                        {
                                            selectedPoints.Add(point);
                                        }
                                    }

                                    foreach (var point in selectedPoints)
                                    {
                                        DevicePoints.Remove(point);
                                    }
                                }
                            };
                        UiMessageBox.ShowDialog(text, header, button, treatment);
                    }
                }
                #endregion

                #region 按当前选中项索引设置递增

                else if (string.Compare(tag, "pointAscending", false) == 0)
                {
                    // The first entry of SelectedItems is the anchor, and the i-th selected item
                    // after it gets the anchor's Index plus i. With the anchor at 10 and three
                    // more selected, they become 11, 12 and 13. Other points are not checked.
                    var items = dgvDeviceList.SelectedItems;
                    if (items is not null && items.Count > 0)
                    {
                        var first = items[0] as Point;
                        if (first is not null)
                        {
                            for (int i = 1; i < items.Count; i++)
                            {
                                var item = items[i] as Point;
                                if (item is not null)
                                {
                                    item.Index = first.Index + i;
                                }
                            }
                        }
                    }
                }
                #endregion

                #region 按当前选中项名字设置递增

                else if (string.Compare(tag, "nameAscending", false) == 0)
                {
                    var items = dgvDeviceList.SelectedItems;
                    if (items is not null && items.Count > 0)
                    {
                        var first = items[0] as Point;
                        if (first is not null)
                        {
                            // Scanning from the end finds the last digit run in the name. index1
                            // is the character just before that run, or -1 if the name starts with
                            // it, and index2 is the run's last digit.
                            if (TryExtractNumFromStringLF(first.PointName, out var index1, out var index2, out var num, true))
                            {
                                //根据原字符串num数字前后字符有不同长度，因此需要保留前后的字符(id1:123 id0001)
                                var str1 = first.PointName.Substring(0, index1 + 1);
                                // For Temp007, index1 is 3 and index2 is 6, so str1 is "Temp" and
                                // str2 is empty. For id12a, str1 is "id" and str2 is "a".
                                var str2 = index2 == -1 ? "" : first.PointName.Substring(index2 + 1);

                                // format is the digit count of the run. With Temp007 it is 3, so
                                // the next selected items become Temp008, Temp009 and so on, and a
                                // width that grows, as in Temp099 to Temp100, is not cut off.
                                var format = index2 - index1;

                                for (int i = 1; i < items.Count; i++)
                                {
                                    var item = items[i] as Point;
                                    if (item is not null)
                                    {
                                        item.PointName = $"{str1}{Convert.ToString(num + i).PadLeft(format, '0')}{str2}";
                                    }
                                }
                            }
                            else
                            {
                                // If the anchor's name has no digits, each other selected point
                                // simply gets the same name.
                                for (int i = 1; i < items.Count; i++)
                                {
                                    var item = items[i] as Point;
                                    if (item is not null)
                                    {
                                        item.PointName = first.PointName;
                                    }
                                }
                            }
                        }
                    }
                }

                #endregion

                #region 按当前选中项地址设置递增

                else if (string.Compare(tag, "addressAscending", false) == 0)
                {
                    var items = dgvDeviceList.SelectedItems;
                    if (items is not null && items.Count > 0)
                    {
                        var first = items[0] as Point;
                        if (first is not null)
                        {
                            for (int i = 1; i < items.Count; i++)
                            {
                                var item = items[i] as Point;
                                if (item is not null)
                                {
                                    // The switch has only a default branch, so the Area value does
                                    // not change the result.
                                    switch (first.Area)//0x线圈寄存器，1x保持寄存器，3x离散输入寄存器，4x模拟量输入寄存器
                                    {
                                        default:
                                            {
                                                // Each item's Address is the previous item's Address
                                                // plus its Count. Starting at 100 with Count 2,
                                                // followed by items with Counts 1 and 4, the next
                                                // items land at 102, 103 and 107.
                                                item.Address = first.Address + first.Count;//类似以前紧凑方式

                                                // Moving the base to the item just placed makes the
                                                // next address depend on this item's own Count, not
                                                // on the anchor's.
                                                first = item;

                                                break;
                                            }
                                    }
                                }
                            }
                        }
                    }
                }

                #endregion

                #region 按当前选中项位设置递增

                else if (string.Compare(tag, "bitAscending", false) == 0)
                {
                    var items = dgvDeviceList.SelectedItems;
                    if (items is not null && items.Count > 0)
                    {
                        var first = items[0] as Point;
                        if (first is not null)
                        {
                            for (int i = 1; i < items.Count; i++)
                            {
                                var item = items[i] as Point;
                                if (item is not null)
                                {
                                    // Bits rise by one per selected item with no upper limit. With
                                    // the anchor at bit 14 and three more selected, they become
                                    // 15, 16 and 17.
                                    item.Bit = first.Bit + i;
                                }
                            }
                        }
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// 复制
        /// </summary>
        /// <param name="goalPoint">要复制的目标设备点</param>
        /// <param name="copyTimes">复制的次数</param>
        /// <param name="isEnsureIndexAsc">是否升序排列索引，确保不冲突</param>
        /// <param name="isInsert">是否插入</param>
        private void Copy(Point goalPoint, int copyTimes, bool isEnsureIndexAsc, bool isInsert)
        {
            // Clearing the selection first means that after a copy that is not an insert, only the
            // new point is selected, so the next copy command starts from it.
            dgvDeviceList.SelectedItems.Clear();

            for (int i = 0; i < copyTimes; i++)
            {
                Point copyPoint = new Point();
                {
                    if (isInsert)
                    {
                        // The insert copy takes goal Index + 1 without looking for a free value,
                        // so it can equal an existing point's Index. The rows are still shown in
                        // Index order.
                        copyPoint.Index = goalPoint.Index + 1;
                    }
                    else
                    {
                        // GenIndexASC makes room right after the goal by moving the points above
                        // it, while GenIndex takes the next unused index, which may lie further
                        // up.
                        copyPoint.Index = isEnsureIndexAsc ? GenIndexASC(goalPoint.Index) : GenIndex(goalPoint.Index);
                    }
                    copyPoint.Address = goalPoint.Address;
                    copyPoint.Area = goalPoint.Area;
                    copyPoint.Bit = goalPoint.Bit;
                    copyPoint.Count = goalPoint.Count;
                    copyPoint.Description = goalPoint.Description;
                    copyPoint.DeviceType = goalPoint.DeviceType;
                    copyPoint.Unit = goalPoint.Unit;
                    copyPoint.Direction = goalPoint.Direction;
                    copyPoint.DirectionText = goalPoint.DirectionText;
                    copyPoint.DirectionValues = goalPoint.DirectionValues;
                    copyPoint.DisplayType = goalPoint.DisplayType;
                    copyPoint.DisplayTypeText = goalPoint.DisplayTypeText;
                    copyPoint.ConversionType = goalPoint.ConversionType;
                    copyPoint.IsReverseText = goalPoint.IsReverseText;
                    copyPoint.IsWriteProtection = goalPoint.IsWriteProtection;
                    copyPoint.IsWriteProtectionText = goalPoint.IsWriteProtectionText;
                    copyPoint.MaxValue = goalPoint.MaxValue;
                    copyPoint.MinValue = goalPoint.MinValue;
                    copyPoint.PointName = goalPoint.PointName;
                    copyPoint.PointType = goalPoint.PointType;
                    copyPoint.PointTypeText = goalPoint.PointTypeText;
                    copyPoint.ReadCommand = goalPoint.ReadCommand;
                    copyPoint.SaveTimeSpan = goalPoint.SaveTimeSpan;
                    copyPoint.SubDeviceType = goalPoint.SubDeviceType;
                    copyPoint.Type = goalPoint.Type;
                    copyPoint.Value = goalPoint.Value;
                    copyPoint.ValueLength = goalPoint.ValueLength;
                    copyPoint.WriteMultipleCommand = goalPoint.WriteMultipleCommand;
                    copyPoint.WriteSingleCommand = goalPoint.WriteSingleCommand;
                    copyPoint.IsAutoUpload = goalPoint.IsAutoUpload;
                    copyPoint.IsSupportHide = goalPoint.IsSupportHide;
                    copyPoint.Ratio = goalPoint.Ratio;

                    if (isInsert)
                    {
                        // The copy goes into the collection just before the goal object, and it
                        // becomes the goal for the next round, so several rounds build a chain of
                        // consecutive indices.
                        int gIndex = DevicePoints.IndexOf(goalPoint);
                        DevicePoints.Insert(gIndex, copyPoint);
                        goalPoint = copyPoint;
                    }
                    else
                    {
                        DevicePoints.Add(copyPoint);
                        dgvDeviceList.ScrollIntoView(DevicePoints[DevicePoints.Count - 1]);

                        goalPoint = copyPoint;

                        // goalPoint now refers to the copy, so each further round copies the
                        // previous copy and gets an index above it.
                        dgvDeviceList.SelectedItems.Add(copyPoint);
                    }
                }
            }
        }

        /// <summary>
        /// 复制多个选中项
        /// </summary>
        /// <param name="copyPointList">复制多个选中项的列表</param>
        /// <param name="copyTimes">复制次数</param>
        /// <param name="isEnsureIndexAsc">是否索引冲突时移动</param>
        private void Copys(List<Point> copyPointList, int copyTimes, bool isEnsureIndexAsc)
        {
            // An empty or null list does nothing, which keeps the first and last lookups below
            // within range.
            if (copyPointList is null || copyPointList.Count == 0)
            {
                return;
            }

            // pre supplies the starting address of each round and last supplies the index base.
            // Both move to the newest copy as copies are added.
            Point pre = copyPointList[0];
            Point last = copyPointList[copyPointList.Count - 1];
            for (int i = 0; i < copyTimes; i++)
            {
                // Each copy's address is one more than the one before, whatever its Count. With
                // the first selected address at 100 and two points copied twice, the copies get
                // 101 and 102, then 103 and 104.
                int PreAddress = pre.Address;

                foreach (var item in copyPointList)
                {
                    Point copyPoint = new Point();
                    // The index search starts from the newest copy each time, so the copies take
                    // rising indices in the order they are added.
                    copyPoint.Index = isEnsureIndexAsc ? GenIndexASC(last.Index) : GenIndex(last.Index);
                    copyPoint.Address = ++PreAddress;
                    copyPoint.Area = item.Area;
                    copyPoint.Bit = item.Bit;
                    copyPoint.Count = item.Count;
                    copyPoint.Description = item.Description;
                    copyPoint.DeviceType = item.DeviceType;
                    copyPoint.Unit = item.Unit;
                    copyPoint.Direction = item.Direction;
                    copyPoint.DirectionText = item.DirectionText;
                    copyPoint.DirectionValues = item.DirectionValues;
                    copyPoint.DisplayType = item.DisplayType;
                    copyPoint.DisplayTypeText = item.DisplayTypeText;
                    copyPoint.ConversionType = item.ConversionType;
                    copyPoint.IsReverseText = item.IsReverseText;
                    copyPoint.IsWriteProtection = item.IsWriteProtection;
                    copyPoint.IsWriteProtectionText = item.IsWriteProtectionText;
                    copyPoint.MaxValue = item.MaxValue;
                    copyPoint.MinValue = item.MinValue;
                    copyPoint.PointName = item.PointName;
                    copyPoint.PointType = item.PointType;
                    copyPoint.PointTypeText = item.PointTypeText;
                    copyPoint.ReadCommand = item.ReadCommand;
                    copyPoint.SaveTimeSpan = item.SaveTimeSpan;
                    copyPoint.SubDeviceType = item.SubDeviceType;
                    copyPoint.Type = item.Type;
                    copyPoint.Value = item.Value;
                    copyPoint.ValueLength = item.ValueLength;
                    copyPoint.WriteMultipleCommand = item.WriteMultipleCommand;
                    copyPoint.WriteSingleCommand = item.WriteSingleCommand;
                    copyPoint.IsAutoUpload = item.IsAutoUpload;
                    copyPoint.IsSupportHide = item.IsSupportHide;
                    copyPoint.Ratio = item.Ratio;
                    copyPoint.PointName = item.PointName;

                    if (item is not null)
                    {
                        try
                        {
                            // Scanning forward finds the first digit run. index1 is its first
                            // digit and index2 the first non-digit after it, or -1 when the run
                            // reaches the end of the name.
                            if (TryExtractNumFromStringLF(item.PointName, out var index1, out var index2, out var num, false))
                            {
                                var str1 = item.PointName.Substring(0, index1);
                                var str2 = index2 == -1 ? "" : item.PointName.Substring(index2);

                                // For AI3_T, format is 1, str1 is "AI" and str2 is "_T", so round
                                // 0 yields AI4_T and round 1 yields AI5_T. When the digits end the
                                // name, index2 is -1, format is negative and the copied name stays
                                // as it is.
                                var format = index2 - index1;
                                if (format >= 0)
                                {
                                    copyPoint.PointName = $"{str1}{Convert.ToString(num + 1 + i).PadLeft(format, '0')}{str2}";
                                }
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }

                    DevicePoints.Add(copyPoint);
                    dgvDeviceList.ScrollIntoView(DevicePoints[DevicePoints.Count - 1]);
                    // Later rounds build on the newest copy for addresses and indices, but names
                    // are always worked out from the original selected point plus the round
                    // number.
                    pre = copyPoint;
                    last = copyPoint;
                }
            }
        }
        
#endregion

        #region 方法
        /// <summary>
        /// 从字符串（或反向）中解析数字
        /// </summary>
        bool TryExtractNumFromStringLF(string str, out int index1, out int index2, out int num, bool isEndStart = true)
        {
            // The outputs start at 0, -1 and -1, so a name without digits returns false with these
            // values. Callers use the indexes only when it returns true.
            num = 0;
            index1 = -1;
            index2 = -1;
            StringBuilder sb = new StringBuilder();

            bool startSet = false;
            // The backward scan puts each digit at the front of the builder to keep their order.
            // The forward scan appends them. Either scan ends at the first non-digit after the
            // run.
            if (isEndStart)
            {
                for (int i = str.Length - 1; i >= 0; i--)
                {
                    if (Char.IsNumber(str[i]))
                    {
                        if (startSet == false)
                        {
                            index2 = i;
                            startSet = true;
                        }
                        sb.Insert(0, str[i]);
                    }
                    else
                    {
                        if (startSet)
                        {
                            index1 = i;
                            break;
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < str.Length; i++)
                {
                    if (Char.IsNumber(str[i]))
                    {
                        if (startSet == false)
                        {
                            index1 = i;
                            startSet = true;
                        }
                        sb.Append(str[i]);
                    }
                    else
                    {
                        if (startSet)
                        {
                            index2 = i;
                            break;
                        }
                    }
                }
            }

            // No digits were found in the chosen direction, so there is nothing to parse.
            if (sb.Length == 0)
            {
                return false;
            }

            // If the digit run does not fit in an int, leading digits are removed one at a time
            // until it parses, so num comes from the trailing digits. Eleven nines, for example,
            // become 999999999.
            while (!int.TryParse(sb.ToString(), out num))
            {
                sb.Remove(0, 1);
            }
            return true;
        }
            

        /// <summary>
        /// 删除配置及其所有文件
        /// </summary>
        /// <param name="conf">配置</param>
        private void Delete(Conf conf)
        {
            // Removes the conf record first and then its point files, named by XMLFile and
            // XLSFile. Each step's message is shown on its own, and the second step runs even if
            // the first reports a problem.
            string message = string.Empty;
            Conf_Manager.DeleteConf(conf, ref message);
            WarnMessageBox(message);

            Point_Manager.DeletePoints(conf.XMLFile, conf.XLSFile, ref message);
            WarnMessageBox(message);
        }

        /// <summary>
        /// 保存当前设备配置及其所有点集合
        /// </summary>
        /// <param name="conf">配置</param>
        private bool Save(Conf conf)
        {
            // The window's fields are copied in only when a conf is selected and its Mode matches
            // this conf, so Mode acts as the identity. During save all, the other confs fail this
            // test and are written from their stored values.
            if (selectedConf is not null && selectedConf.Mode == conf.Mode)
            {
                conf.ConfName = ConfName;
                conf.VersionPoint = VersionPoint;
                conf.SubAddressOffset = SubAddressOffset;
                conf.Mode = Mode;
                conf.WriteProtectionAddress = WriteProtectionAddress;
                conf.WriteProtectionAddressCount = WriteProtectionAddressCount;
                conf.WriteProtectionCommand = WriteProtectionCommand;
                conf.WriteProtectionData = WriteProtectionData;
                conf.CanRestart = CanRestart;
                conf.RestartAddress = RestartAddress;
                conf.CanRestore = CanRestore;
                conf.RestoreAddress = RestoreAddress;
                // The file names are rebuilt from ConfName, so a renamed device is written to
                // files with its new name.
                conf.XMLFile = ConfName + ".xml";
                conf.XLSFile = ConfName + ".xls";

            }
            string message = string.Empty;
            // Problems in the conf write come back through the ref message and are shown before
            // the points are written.
            bool b = Conf_Manager.WriteConf(conf, ref message);
            if (b)
            {
                // After a successful conf write, PreMode is set to the mode just written.
                conf.PreMode = conf.Mode;
            }
            WarnMessageBox(message);

            // The points are written even if the conf write failed, and only this result goes back
            // to the caller.
            b = Point_Manager.WritePoints(conf.Points, conf.XMLFile, conf.XLSFile, ref message);
            WarnMessageBox(message);
            return b;
        }

        /// <summary>
        /// 缓存设备配置及其所有点集合
        /// </summary>
        private void CacheItem()
        {
            // With no selected conf, nothing is written back.
            if (selectedConf is not null)
            {
                selectedConf.ConfName = ConfName;
                selectedConf.Mode = Mode;
                selectedConf.VersionPoint = VersionPoint;
                selectedConf.SubAddressOffset = SubAddressOffset;
                selectedConf.WriteProtectionAddress = WriteProtectionAddress;
                selectedConf.WriteProtectionAddressCount = WriteProtectionAddressCount;
                selectedConf.WriteProtectionCommand = WriteProtectionCommand;
                selectedConf.WriteProtectionData = WriteProtectionData;
                selectedConf.CanRestart = CanRestart;
                selectedConf.RestartAddress = RestartAddress;
                selectedConf.CanRestore = CanRestore;
                selectedConf.RestoreAddress = RestoreAddress;

                // selectedConf gets a new collection holding the same Point objects. Because it is
                // a separate collection, the selection handler can later clear DevicePoints
                // without emptying this conf's points.
                ObservableCollection<Point> devicePointsT = new ObservableCollection<Point>();
                foreach (var devicePoint in DevicePoints)
                {
                    devicePointsT.Add(devicePoint);
                }
                selectedConf.Points = devicePointsT;
            }
        }

        #endregion


        /// <summary>
        /// 设备配置选中项改变后加载其配置及点集合
        /// </summary>
        private void m_listBoxConf_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // CacheItem must run before selectedConf is replaced. In the other order, the old
            // conf's edits still in the window would be written into the newly selected conf.
            CacheItem();
            var c = sender as ListBox;
            if (c is not null)
            {
                // When the selection is cleared, selectedConf becomes null, and the window keeps
                // showing the last conf's values without writing them anywhere.
                selectedConf = m_listBoxConf.SelectedItem as Conf;
                if (selectedConf is not null)
                {
                    Mode = selectedConf.Mode;
                    ConfName = selectedConf.ConfName;
                    VersionPoint = selectedConf.VersionPoint;
                    SubAddressOffset = selectedConf.SubAddressOffset;
                    WriteProtectionAddress = selectedConf.WriteProtectionAddress;
                    WriteProtectionAddressCount = selectedConf.WriteProtectionAddressCount;
                    WriteProtectionCommand = selectedConf.WriteProtectionCommand;
                    WriteProtectionData = selectedConf.WriteProtectionData;
                    CanRestart = selectedConf.CanRestart;
                    RestartAddress = selectedConf.RestartAddress;
                    CanRestore = selectedConf.CanRestore;
                    RestoreAddress = selectedConf.RestoreAddress;

                    // A conf without points loads them from its files the first time it is
                    // selected. After that the cached Points are reused, so edits survive
                    // switching between confs.
                    if (selectedConf.Points is null)
                    {
                        //选中配置没有点集合，直接从XML文件中读取
                        string message = string.Empty;
                        DevicePoints.Clear();
                        var points = Point_Manager.GetPoints(selectedConf.XMLFile, selectedConf.XLSFile, ref message);
                        foreach (var point in points)
                        {
                            DevicePoints.Add(point);
                        }

                        // After the load, the conf shares the window's own collection. CacheItem
                        // replaces it with a separate copy before the next selection change clears
                        // DevicePoints.
                        WarnMessageBox(message);
                        //缓存到设备配置中
                        selectedConf.Points = DevicePoints;
                    }
                    else
                    {
                        // The points are added into the existing DevicePoints instance rather than
                        // assigning the conf's collection, so the Index sort on the view stays in
                        // place.
                        DevicePoints.Clear();
                        //选中配置有设备集合，直接赋值到窗体点集合中
                        var points = selectedConf.Points;
                        foreach (var point in points)
                        {
                            DevicePoints.Add(point);
                        }
                    }
                }
            }
        }

        #region UI升级

        /// <summary>
        /// 是否可以设备远程重启 发送时可用
        /// </summary>
        private void CheckBox0_Checked(object sender, RoutedEventArgs e)
        {
            // This and the three handlers below only switch IsEnabled on spRestart or spRestore.
            // They do not set CanRestart or CanRestore.
            spRestart.IsEnabled = true;
        }

        /// <summary>
        /// 是否可以设备远程重启 发送时 不可用
        /// </summary>
        private void CheckBox0_Unchecked(object sender, RoutedEventArgs e)
        {
            spRestart.IsEnabled = false;
        }

        /// <summary>
        /// 远程恢复出厂设置 可用
        /// </summary>
        private void CheckBox1_Checked(object sender, RoutedEventArgs e)
        {
            spRestore.IsEnabled = true;
        }

        /// <summary>
        /// 远程恢复出厂设置 不可用
        /// </summary>
        private void CheckBox1_Unchecked(object sender, RoutedEventArgs e)
        {
            spRestore.IsEnabled = false;
        }

        #endregion

        #region 状态

        /// <summary>
        /// 状态
        /// </summary>
        private void dgvDeviceList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (dgvDeviceList.SelectedItems is not null)
            {
                // The count includes every selected row, for example 当前选择【2】项 for two rows.
                SelectionStatus = string.Format("当前选择【{0}】项", dgvDeviceList.SelectedItems.Count);
            }
            else
            {
                SelectionStatus = "";
            }
        }

        #endregion

        /// <summary>
        /// 设备点集合改变
        /// </summary>
        private void DevicePoints_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        #region static


        /// <summary>
        /// 统计各命令所用的寄存器区间
        /// </summary>
        private void StaticCMD()
        {
            // Builds a dictionary from command code to register ranges treated as inclusive begin
            // and end. It sorts and combines each command's list, then turns them into numbered
            // rows in rising command order.
            StatisticsDeviceName = ConfName;

            #region Temp
            // The dictionary is rebuilt on every run, so the results always reflect the current
            // window settings and DevicePoints.
            Dictionary<int, List<KeyValuePair<int, int>>> temp = new Dictionary<int, List<KeyValuePair<int, int>>>();

            if (CanRestart)
            {
                // The restart register is recorded under all three commands with a count of 1.
                StatisticsInfo.AddCmd(temp, 3, 40018, 1);
                StatisticsInfo.AddCmd(temp, 6, 40018, 1);
                StatisticsInfo.AddCmd(temp, 16, 40018, 1);
            }
            if (CanRestore)
            {
                // The restore register is recorded the same way as the restart register, under
                // commands 3, 6 and 16.
                StatisticsInfo.AddCmd(temp, 3, 40015, 1);
                StatisticsInfo.AddCmd(temp, 6, 40015, 1);
                StatisticsInfo.AddCmd(temp, 16, 40015, 1);
            }
            if (WriteProtectionAddressCount > 0)
            {
                // The configured address is placed in the 40000 range, so an address of 20 with a
                // count of 4 is recorded from 40020.
                StatisticsInfo.AddCmd(temp, 3, 40000 + WriteProtectionAddress, WriteProtectionAddressCount);
                StatisticsInfo.AddCmd(temp, 6, 40000 + WriteProtectionAddress, WriteProtectionAddressCount);
                StatisticsInfo.AddCmd(temp, 16, 40000 + WriteProtectionAddress, WriteProtectionAddressCount);
            }
            // Every point adds its Address and Count under each of its read, single-write and
            // multiple-write command codes.
            foreach (var item in DevicePoints)
            {
                StatisticsInfo.AddCmd(temp, item.ReadCommand, item.Address, item.Count);
                StatisticsInfo.AddCmd(temp, item.WriteSingleCommand, item.Address, item.Count);
                StatisticsInfo.AddCmd(temp, item.WriteMultipleCommand, item.Address, item.Count);
            }

            // The sorted query is deferred and runs twice over the same dictionary. The second
            // pass reads the lists after Sort and UnionAdd have handled them in the first.
            var sortTemp = from keyvalue in temp
                           orderby keyvalue.Key ascending
                           select keyvalue;

            foreach (var keys in sortTemp)
            {
                keys.Value.Sort(new KeyValueComarer());

                StatisticsInfo.UnionAdd(keys.Value);
            }
            #endregion
            // StatisticsInfos is created once and cleared on later runs, so the same collection
            // instance is kept.
            if (StatisticsInfos is null)
            {
                StatisticsInfos = new ObservableCollection<StatisticsInfo>();
            }
            else
            {
                StatisticsInfos.Clear();
            }
            foreach (var keyss in sortTemp)
            {
                foreach (var item in keyss.Value)
                {
                    var info = new StatisticsInfo();
                    // Rows are numbered from 1 straight across all commands, not restarted for
                    // each command.
                    info.No = StatisticsInfos.Count + 1;
                    info.CMD = keyss.Key;
                    // With IsAddMod, which defaults to true, the address is taken modulo 10000, so
                    // 40018 becomes 18. With IsAddHex, also true by default, it then reads 0x12.
                    info.RegAddBegin = AddToString(IsAddMod ? item.Key % 10000 : item.Key, IsAddHex);
                    info.RegAddEnd = AddToString(IsAddMod ? item.Value % 10000 : item.Value, IsAddHex);
                    // Both ends are counted, so a range from 40020 to 40023 gives 4 registers.
                    info.RegNum = item.Value - item.Key + 1;
                    StatisticsInfos.Add(info);
                }
            }
        }


        /// <summary>
        /// 删除
        /// </summary>
        private void DeleteCmd(int cmd, int add, int num)
        {
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The statistics are recalculated only when this button is clicked, not when settings
            // or points change.
            StaticCMD();
        }

        /// <summary>
        /// Hex output uses uppercase digits after a 0x prefix, so 255 becomes 0xFF. Otherwise plain
        /// decimal is used.
        /// </summary>
        private string AddToString(int add, bool isHex)
        {
            if (isHex)
                return string.Format("0x{0:X}", add);
            return add.ToString();
        }
        #endregion

        #region 统计属性

        /// <summary>
        /// 统计设备名
        /// </summary>
        public string StatisticsDeviceName
        {
            get
            {
                return (string)GetValue(StatisticsDeviceNameProperty);
            }
            set
            {
                SetValue(StatisticsDeviceNameProperty, value);
            }
        }
        /// <summary>
        /// StaticCMD sets this from ConfName each time it runs, so it names the device the current
        /// statistics belong to.
        /// </summary>
        public static readonly DependencyProperty StatisticsDeviceNameProperty =
           DependencyProperty.Register("StatisticsDeviceName", typeof(string), typeof(MainWindow),
           new UIPropertyMetadata(""));

        /// <summary>
        /// 统计信息集合
        /// </summary>
        public ObservableCollection<StatisticsInfo> StatisticsInfos
        {
            get
            {
                return (ObservableCollection<StatisticsInfo>)GetValue(StatisticsInfosProperty);
            }
            set { SetValue(StatisticsInfosProperty, value); }
        }
        /// <summary>
        /// Null until StaticCMD runs for the first time and creates it.
        /// </summary>
        public static readonly DependencyProperty StatisticsInfosProperty =
           DependencyProperty.Register("StatisticsInfos", typeof(ObservableCollection<StatisticsInfo>), typeof(MainWindow),
           new UIPropertyMetadata(null));

        /// <summary>
        /// 寄存取值模式
        /// </summary>
        public bool IsAddMod
        {
            get
            {
                return (bool)GetValue(IsAddModProperty);
            }
            set
            {
                SetValue(IsAddModProperty, value);
            }
        }
        /// <summary>
        /// The default is true, so StaticCMD shows addresses modulo 10000 unless this is switched
        /// off.
        /// </summary>
        public static readonly DependencyProperty IsAddModProperty =
           DependencyProperty.Register("IsAddMod", typeof(bool), typeof(MainWindow),
           new UIPropertyMetadata(true));

        /// <summary>
        /// 寄存器模式
        /// </summary>
        public bool IsAddHex
        {
            get
            {
                return (bool)GetValue(IsAddHexProperty);
            }
            set
            {
                SetValue(IsAddHexProperty, value);
            }
        }
        /// <summary>
        /// The default is true, so StaticCMD formats range ends in hexadecimal through AddToString
        /// unless this is switched off.
        /// </summary>
        public static readonly DependencyProperty IsAddHexProperty =
           DependencyProperty.Register("IsAddHex", typeof(bool), typeof(MainWindow),
           new UIPropertyMetadata(true));

        #endregion
    }
}
