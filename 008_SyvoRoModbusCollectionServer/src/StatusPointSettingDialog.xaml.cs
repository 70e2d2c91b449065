/*
 * Lets the user edit a list of status points in a popup grid. The constructor copies the given
 * points into a collection the dialog owns and binds it to the grid. The buttons add a blank row,
 * remove the selected rows, or pick a device point for one row through a selector dialog, which
 * writes a point reference string into that row. OK sets an OK result only when every row has a
 * non-blank name, and Cancel sets a Cancel result.
 */
using SyvoRo.Data;
using SyvoRo.WorkStation.DeviceManager;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using WelneTro.Tree;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using VCom.Windows;
using VCom.Windows.UiDataGridViewControl;

namespace SyvoRo.ModbusCollectionServer
{
    /// <summary>
    /// StatusPointSettingDialog.xaml 的交互逻辑
    /// </summary>
    public partial class StatusPointSettingDialog : BasePopupDialog
    {
        /// <summary>
        /// StatusPointInfoList
        /// </summary>
        public static readonly DependencyProperty StatusPointInfoListProperty = DependencyProperty.Register(
            "StatusPointInfoList", typeof(ObservableCollection<StatusPointInfo>), typeof(LinkageSettingDialog),
            new UIPropertyMetadata(null));

        /// <summary>
        /// StatusPointInfoList
        /// </summary>
        public ObservableCollection<StatusPointInfo> StatusPointInfoList
        {
            get { return (ObservableCollection<StatusPointInfo>)GetValue(StatusPointInfoListProperty); }
            set { this.SetValue(StatusPointInfoListProperty, value); }
        }

        public StatusPointSettingDialog(ObservableCollection<StatusPointInfo> statusPointInfoList)
        {
            InitializeComponent();

            // A new collection is built, so adding or removing rows leaves the caller's collection
            // unchanged. The items are the same objects, though, so changing a row's fields
            // changes the caller's objects too. A null argument gives an empty grid.
            StatusPointInfoList = new ObservableCollection<StatusPointInfo>();
            if (statusPointInfoList != null)
            {
                foreach (StatusPointInfo item in statusPointInfoList)
                {
                    StatusPointInfoList.Add(item);
                }
            }

            // Because the grid is bound to an observable collection, rows appear and disappear as
            // the button handlers add or remove items.
            dgvStatusPoint.ItemsSource = this.StatusPointInfoList;

            this.Header = "状态点配置";
            this.Width = 700;
            this.Height = 500;
        }

        private void btnSelectPoint_Click(object sender, RoutedEventArgs e)
        {
            Button clickBtn = sender as Button;
            // The button's Tag carries its row's StatusPointInfo. A click with no tag, or with a
            // tag of another type, does nothing.
            if (clickBtn != null && clickBtn.Tag != null)
            {
                StatusPointInfo info = clickBtn.Tag as StatusPointInfo;
                if (info != null)
                {
                    UiServerTcpCommunication comm = null;
                    // Only the last communication in the global list is used. If the list is null
                    // or empty, no selector opens.
                    List<UiServerTcpCommunication> comms = ServerManager.GlobalServerManager.Communications;
                    if (comms != null && comms.Count > 0)
                    {
                        comm = comms[comms.Count - 1];
                    }

                    if (comm != null)
                    {
                        UiDevicePointSelector dialog = new UiDevicePointSelector(comm, null, null, null);
                        // The callback runs when the selector closes. Only an OK result with a
                        // UiDevicePoint selected changes the row.
                        dialog.ShowDialog((obj, args) =>
                        {
                            if (dialog.DialogResult == DialogResult.OK)
                            {
                                UiDevicePoint selDevPoint = dialog.SelectedDevicePoint as UiDevicePoint;
                                if (selDevPoint != null)
                                {
                                    // For example, ParentDeviceID 3 and Index 12 give "3_12".
                                    info.StatusPoint = string.Format("{0}_{1}", selDevPoint.ParentDeviceID, selDevPoint.Index);
                                }
                            }
                        },
                        false, false);
                    }
                }
            }
        }

        private void btnDeleteStatusPoint_Click(object sender, RoutedEventArgs e)
        {
            // The selected items are copied out first, because removing them from the bound
            // collection changes SelectedItems while it is being enumerated.
            List<StatusPointInfo> deleteList = new List<StatusPointInfo>();
            foreach (object item in dgvStatusPoint.SelectedItems)
            {
                StatusPointInfo point = item as StatusPointInfo;
                if (point != null)
                {
                    deleteList.Add(point);
                }
            }

            if (deleteList.Count > 0)
            {
                foreach (StatusPointInfo deletePoint in deleteList)
                {
                    this.StatusPointInfoList.Remove(deletePoint);
                }
            }
        }

        private void btnAddStatusPoint_Click(object sender, RoutedEventArgs e)
        {
            // This adds a row with default values, and OK will refuse it until it has a non-blank
            // name.
            this.StatusPointInfoList.Add(new StatusPointInfo());
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // The check stops at the first row whose name is null, empty or whitespace, shows a
            // message and sets no result. An empty list passes.
            foreach (StatusPointInfo statusPoint in this.StatusPointInfoList)
            {
                if (string.IsNullOrWhiteSpace(statusPoint.Name))
                {
                    UiMessageBox.ShowDialog("名称不能为空!");
                    return;
                }
            }

            this.DialogResult = DialogResult.OK;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel does not undo a point chosen through the selector, because that change was
            // written straight into the caller's objects.
            this.DialogResult = DialogResult.Cancel;
        }
    }
}
