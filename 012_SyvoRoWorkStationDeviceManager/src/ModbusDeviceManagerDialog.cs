/*
 * Wizard dialog for adding or editing a Modbus TCP device, which hosts a ModbusDeviceManagerPage
 * and reacts to two server-side events. When the edited name object changes and the page has a map
 * template with both an image file and a template file, it finds the object's tree node and loads
 * the template into a new device-map control for that node. When a new object derived from
 * UiModbusTcpDeviceBase is added, it fetches the full device and looks up the point file
 * configured for its device type. It then reads the points from that spreadsheet, creates them on
 * the server and reports completion through the caller's callback.
 */
using System;
using System.Linq;
using VCom.Windows;
using WelneTro.Common;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using SyvoRo.Common.NameObjectViewAbout;
using VCom.Windows.Common;
using System.Collections.ObjectModel;
using SyvoRo.MapControl;
using WelneTro.Tree;
using WelneTro.Utility.MultiLanguage;
using WelneTro.MapCtrl;
using WelneTro.MessageCommonStruct;

namespace SyvoRo.WorkStation.DeviceManager
{
    public class ModbusDeviceManagerDialog : BaseNameObjectWizardWindow
    {
        private ModbusDeviceManagerPage m_page;
        /// <summary>
        /// Set to the fetched device once an added object resolves to a UiModbusTcpDeviceBase; it
        /// is null before then and keeps the last such device afterwards.
        /// </summary>
        public UiModbusTcpDeviceBase CurrentAddModbusTcpDeviceBase;
        /// <summary>
        /// Builds the dialog from a displayer item; isDefault is passed through Init to the page.
        /// </summary>
        public ModbusDeviceManagerDialog(UiServerTcpCommunication communicator,
           UiServerNO serverNO, ItemNameObjectDisplayer nameObject,bool isDefault = false)
            : base(communicator, serverNO, nameObject)
        {
            Init(isDefault);
        }

        /// <summary>
        /// 增加
        /// </summary>
        public ModbusDeviceManagerDialog(UiServerTcpCommunication communicator, UiServerNO serverNO,
            UiClassID classId, int id = -1, UiClassID containerClassId = UiClassID.UiUnknown, int containerId = -1)
            : base(communicator, serverNO, classId, id, containerClassId, containerId)
        {
            Init(false);
        }

        /// <summary>
        /// 编辑
        /// </summary>
        public ModbusDeviceManagerDialog(UiServerTcpCommunication communicator, UiServerNO serverNO, UiNameObject nameObject,
            UiClassID containerClassId = UiClassID.UiUnknown, int containerId = -1, bool isDefault = false)
            : base(communicator, serverNO, nameObject,containerClassId, containerId)
        {
            Init(isDefault);
        }

        /// <summary>
        /// Shared by every constructor: fixes the window at 450 by 450, creates the page with the
        /// default flag and hooks NameObjectChanged so the selected map template is applied after a
        /// save.
        /// </summary>
        void Init(bool isDefault = false)
        {
            this.Height = 450;
            this.Width = 450;
            m_page = new ModbusDeviceManagerPage(isDefault);
            AddContentControl(m_page);
            this.NameObjectChanged += new EventHandler<VCom.Windows.NameObjectChangedEventArgs>(ModbusDeviceManagerDialog_NameObjectChanged);
        }

        void ModbusDeviceManagerDialog_NameObjectChanged(object sender, VCom.Windows.NameObjectChangedEventArgs e)
        {
            // All of these must hold; unless the selected template has both its image path and its
            // template path set, no map is built.
            if (Communicator != null && e.NameObject != null && m_page != null &&
                m_page.SelectedMapTemplate != null && !string.IsNullOrEmpty(m_page.SelectedMapTemplate.MapImageFile)
                && !string.IsNullOrEmpty(m_page.SelectedMapTemplate.MapTemplateFile))
            {
                // The node is looked up under the communicator's top-level server by the changed
                // object's class id and id; if no node is found, loading is skipped.
                var node = FrameworkWindowHolder.FrameworkWindow.ServerManager.TreeData.GetNode(Communicator.TopLevelServerNodeID,
                    e.NameObject.ObjectClassId, e.NameObject.Id);
                if(node != null)
                {
                    ShowMapControl ctl = new ShowMapControl();
                    // The control is switched to device-map drawing with the edit menu hidden, and
                    // its canvas is cleared before the template data is loaded into it.
                    ctl.MapCtrl.UiMapCanvas.UseDrawMethods(ShowModel.DeviceMapModel);
                    ctl.IsShowMapEditMenu = false;
                    ctl.Tag = this;
                    ctl.FocuseTreeNode = node;
                    ctl.MapCtrl.UiMapCanvas.ClearAllItem();                    
                    ImportMapTemeplate loader = new ImportMapTemeplate();
                    // The template is bound to the identity read from the tree node rather than
                    // from the event arguments.
                    UiObjectIdentity Identity = new UiObjectIdentity(node.ObjectInfo.ObjectClassId, node.ObjectInfo.Id);
                    loader.LoadMapTemeplateData(m_page.SelectedMapTemplate.MapTemplateFile,Identity, ctl, base.Communicator);
                }
            }
        }

        /// <summary>
        /// Reports completion through action and holds it back while a point import is pending.
        /// isAddDevicePoint is captured by the callback and set before the device is requested. It
        /// is cleared when the reply arrives and set again only when an import starts; in that case
        /// the import callback passes its own result to action.
        /// </summary>
        public override void NameObjectAdded(UiNameObject nameObject,System.Action<bool> action)
        {

            bool isAddDevicePoint = false;
            // Only objects whose class derives from UiModbusTcpDeviceBase get points imported; a
            // null or any other object falls through to action(true) below.
            if (nameObject != null && UiNameObject.IsDerivedFrom(nameObject.ObjectClassId, UiClassID.UiModbusTcpDeviceBase))
            {
                isAddDevicePoint = true;
                UiNameObjectManager.Single.GetNameObject(Communicator, nameObject.Id, nameObject.ObjectClassId,
                    (obj) =>
                    {
                        isAddDevicePoint = false;
                        UiModbusTcpDeviceBase device = obj as UiModbusTcpDeviceBase;
                        if (device != null)
                        {
                            WelneTro.TestHelper.OutputMsg("开始导入设备点，设备名称：" + device.FullName, true);
                            CurrentAddModbusTcpDeviceBase = device;
                            // The point file path comes from the configuration entry for the
                            // device type; a missing entry, an empty path or an absent file is
                            // only logged.
                            DevicePointConfigInfo info = DevicePointConfigManager.Single.GetDevicePointConfigInfo(device.DeviceType);
                            if (info != null && !string.IsNullOrEmpty(info.DevicePointFile) && System.IO.File.Exists(info.DevicePointFile))
                            {
                                LoadGeneralPointData loader = new LoadGeneralPointData();
                                string reason = "";
                                // reason receives the loader's error text, which is logged when no
                                // points come back.
                                ObservableCollection<GeneralDevicePoint> devices = loader.GetExcelPointData(info.DevicePointFile, out reason);

                                if (devices != null && devices.Count > 0)
                                {
                                    GeneralLoadPointControl importer = new GeneralLoadPointControl();
                                    isAddDevicePoint = true;
                                    WelneTro.TestHelper.OutputMsg("开始导入设备点数量：" + devices.Count, true);
                                    // The importer reports success, an error code and the number
                                    // of points it could not create. On failure a message box with
                                    // that count and the error text is posted to the dialog's
                                    // dispatcher; action gets the result in either case.
                                    importer.addNewDevicePoint(devices, device,base.Communicator, (bool result,ResponseError errorCode, int lostCount) =>
                                    {
                                        if (!result)
                                        {
                                            Dispatcher.BeginInvoke((Action)(() =>
                                                {
                                                    UiMessageBox.ShowDialog(string.Format(
                                                        "设备点导入失败，剩余{0}个设备点未创建，原因：{1}",
                                                        lostCount, Services.GetText(errorCode)));
                                                }));
                                        }
                                        if (action != null)
                                        {
                                            action(result);
                                        }
                                    });
                                }   
                                else
                                {
                                    WelneTro.TestHelper.OutputMsg("导入设备点失败，原因：" + reason, true);                                 
                                }                            
                            }
                            else
                            {
                                WelneTro.TestHelper.OutputMsg(string.Format("导入设备点失败，原因：获取配置失败，设备类型：{0} {1}", device.DeviceType, info == null), true);
                            }
                        }

                        // Completes with true when the reply did not lead to an import, for
                        // example when the device type has no configured file or the file yielded
                        // no points.
                        if (!isAddDevicePoint && action != null)
                        {
                            action(true);
                        }
                    });
            }

            // For an object that is not a Modbus device the flag is still false here, so
            // action(true) runs at once.
            if (!isAddDevicePoint && action != null)
            {
                action(true);
            }
        }
    }
}
