/*
 * Wizard window for adding or editing a sub-device inside a container, with two follow-up steps
 * after the base wizard saves. When the saved object changes and the page has a map template
 * selected, the object's map is imported from that template. When a new DDC block is added, its
 * device points are created from the point table configured for its device type. NameObjectAdded
 * reports completion through its action. The isAddDevicePoint flag decides whether that report
 * comes at once or from the asynchronous point import.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using VCom.Windows;
using WelneTro.UiObject;
using WelneTro.UiMessage;
using WelneTro.Common;
using WelneTro.Tree;
using SyvoRo.Common.NameObjectViewAbout;
using SyvoRo.MapControl;
using System.IO;
using VCom.Windows.Common;
using SyvoRo.DevicePointConverterLib;
using WelneTro;
using WelneTro.MessageCommonStruct;
using WelneTro.Utility.MultiLanguage;

namespace SyvoRo.WorkStation.DeviceManager
{
    public class SubDeviceManagerDialog : BaseNameObjectWizardWindow
    {
        /// <summary>
        /// Page created in Init; it supplies the container settings and the selected map template
        /// read by the NameObjectChanged handler.
        /// </summary>
        private SubDeviceManagerPage m_page;
        /// <summary>
        /// Becomes true as soon as NameObjectAdded receives a non-null object, before any point
        /// import finishes.
        /// </summary>
        public bool IsAddSuccess = false;
        #region 构造函数
        /// <summary> 构造函数 </summary> 
        /// <param name="communicator">通信对象</param> 
        /// <param name="serverNO">子系统标识</param> 
        /// <param name="nameObject">显示对象</param>
        /// <param name="containerClassId">容器类型</param> 
        /// <param name="containerId">容器ID号</param> 
        /// <param name="isDefault">是否要设为默认值</param> 
        public SubDeviceManagerDialog(UiServerTcpCommunication communicator, UiServerNO serverNO, ItemNameObjectDisplayer nameObject,
            UiClassID containerClassId = UiClassID.UCLSID_NULL, int containerId = -1, Containers containers = Containers.Comprise, bool isDefault = false)
            : base(communicator, serverNO, nameObject)
        {
            Init(containerClassId, containerId, containers, isDefault);
        }

        /// <summary> 构造函数 </summary> 
        /// <param name="communicator">通信对象</param> 
        /// <param name="serverNO">子系统标识</param> 
        /// <param name="classId">被操作对象的类型</param> 
        /// <param name="id">被操作对象的ID号</param> 
        /// <param name="containerClassId">容器类型</param> 
        /// <param name="containerId">容器ID号</param> 
        public SubDeviceManagerDialog(UiServerTcpCommunication communicator, UiServerNO serverNO, UiClassID classId, int id = -1, UiClassID containerClassId = UiClassID.UCLSID_NULL, int containerId = -1, Containers containers = Containers.Comprise)
            : base(communicator, serverNO, classId, id, containerClassId, containerId)
        {
            Init(containerClassId, containerId, containers);
        }

        /// <summary> 构造函数 </summary> 
        /// <param name="communicator">通信对象</param> 
        /// <param name="serverNO">子系统标识</param> 
        /// <param name="nameObject">对象实例</param> 
        /// <param name="containerClassId">容器类型</param> 
        /// <param name="containerId">容器ID号</param>
        /// <param name="isDefault">是否要设为默认值</param>
        public SubDeviceManagerDialog(UiServerTcpCommunication communicator, UiServerNO serverNO, UiNameObject nameObject, UiClassID containerClassId = UiClassID.UCLSID_NULL, int containerId = -1, Containers containers = Containers.Comprise, bool isDefault = false, bool isAllowChangeParam = true)
            : base(communicator, serverNO, nameObject, containerClassId, containerId)
        {
            Init(containerClassId, containerId, containers, isDefault, isAllowChangeParam);
        }
        #endregion
        /// <summary>
        /// Shared by all constructors. It fixes the window at 450 by 450, builds the page with the
        /// container and option flags, and hooks NameObjectChanged. The page uses
        /// base.Communicator, so the base constructor must have set it first, which the language
        /// guarantees.
        /// </summary>
        private void Init(UiClassID containClassID, int containerID, Containers containers = Containers.Comprise, bool isDefault = false,bool isAllowChangeParam = true)
        {
            this.Height = 450;
            this.Width = 450;
            m_page = new SubDeviceManagerPage(base.Communicator, containClassID, containerID, containers, isDefault, isAllowChangeParam);
            AddContentControl(m_page);
            base.NameObjectChanged += new EventHandler<NameObjectChangedEventArgs>(SubDeviceManagerDialog_NameObjectChanged);
        }

        /// <summary>
        /// Runs only when a communicator, the object, the page and a template with both an image
        /// path and a template path are present; otherwise it does nothing.
        /// </summary>
        private void SubDeviceManagerDialog_NameObjectChanged(object sender, NameObjectChangedEventArgs e)
        {
            if (this.Communicator != null && e.NameObject != null && m_page != null && m_page.SelectedMapTemplate != null && !string.IsNullOrEmpty(m_page.SelectedMapTemplate.MapImageFile) && !string.IsNullOrEmpty(m_page.SelectedMapTemplate.MapTemplateFile))
            {
                // The object must already be in the server tree under this communicator's
                // top-level server node; if no node is found, no map is created.
                UiTreeDataNode node = FrameworkWindowHolder.FrameworkWindow.ServerManager.TreeData.GetNode(this.Communicator.TopLevelServerNodeID, e.NameObject.ObjectClassId, e.NameObject.Id);
                if (node != null)
                {
                    ShowMapControl showMapCtrl = new ShowMapControl();
                    // Builds a map control in run mode with its edit menu hidden and the found
                    // node focused. All canvas items are cleared before the template is applied.
                    showMapCtrl.MapCtrl.UiMapCanvas.UseDrawMethods(WelneTro.MapCtrl.ShowModel.ShowModel_Run);
                    showMapCtrl.IsShowMapEditMenu = false;
                    showMapCtrl.Tag = this;
                    showMapCtrl.FocuseTreeNode = node;
                    showMapCtrl.MapCtrl.UiMapCanvas.ClearAllItem();
                    // The background image is loaded only if the file exists. A missing image file
                    // does not stop the template import below.
                    if (!string.IsNullOrEmpty(m_page.SelectedMapTemplate.MapImageFile) && File.Exists(m_page.SelectedMapTemplate.MapImageFile))
                    {
                        byte[] imgBytes = DeviceDataParse.GetImageBytes(m_page.SelectedMapTemplate.MapImageFile);
                        showMapCtrl.MapCtrl.UiMapCanvas.LoadBackImage(imgBytes);
                    }
                    ImportMapTemeplate newMapTemplate = new ImportMapTemeplate();
                    UiObjectIdentity oi = new UiObjectIdentity(node.ObjectInfo.ObjectClassId, node.ObjectInfo.Id);

                    // Applies the selected map template to the new map control for this node.
                    MapTemplateManager.Single.ImportMapTemplate(showMapCtrl, node, m_page.SelectedMapTemplate, true, null);
                }
            }
        }

        /// <summary>
        /// Called after the wizard adds an object. Non-DDC objects and null report success at once.
        /// For DDC blocks, completion is reported from the lookup callback or from the point import
        /// callback instead.
        /// </summary>
        public override void NameObjectAdded(UiNameObject nameObject, Action<bool> action)
        {
            // Marks that completion will be reported by an asynchronous path, so the check at the
            // end does not report early.
            bool isAddDevicePoint = false;
            if (nameObject != null)
            {
                IsAddSuccess = true;
                // Only objects derived from UCLSID_DDC_BLOCK_BASE get device points created from a
                // point table.
                if (UiNameObject.IsDerivedFrom(nameObject.ObjectClassId, UiClassID.UCLSID_DDC_BLOCK_BASE))
                {
                    isAddDevicePoint = true;
                    // Fetches the full device to read ComDeviceType, which selects the point table
                    // configuration.
                    UiNameObjectManager.Single.GetNameObject(this.Communicator, nameObject.Id, nameObject.ObjectClassId,
                        (UiNameObject obj) =>
                        {
                            // Cleared first, so any case below that does not start an import falls
                            // through to the success report at the end of this callback.
                            isAddDevicePoint = false;
                            UiComDeviceBase deviceObj = obj as UiComDeviceBase;
                            if (deviceObj != null)
                            {
                                // 获取设备类型
                                var deviceConfig = DevicePointConfigManager.Single.GetDevicePointConfigInfo(deviceObj.ComDeviceType);
                                // 如果有设备类型配置，则用设备类型对应的设备点表创建设备点
                                if (deviceConfig != null
                                    && !String.IsNullOrEmpty(deviceConfig.DevicePointFile)
                                    && File.Exists(deviceConfig.DevicePointFile))
                                {
                                    LoadGeneralPointData loadData = new LoadGeneralPointData();
                                    string error = "";
                                    // 获取设备点表内容
                                    var list = loadData.GetExcelPointData(deviceConfig.DevicePointFile, out error);
                                    // Points are created only when the table yields at least one
                                    // row. An empty table with no error message is skipped
                                    // silently and still reported as success.
                                    if (list != null && list.Count > 0)
                                    {
                                        GeneralLoadPointControl pointCrtl = new GeneralLoadPointControl();
                                        // Set again because addNewDevicePoint reports completion
                                        // through its own callback, which invokes action with its
                                        // result.
                                        isAddDevicePoint = true;
                                        // 创建设备点对象
                                        pointCrtl.addNewDevicePoint(list, deviceObj, this.Communicator, (result, errorCode, lostCount) =>
                                        {
                                            // On failure the message shows lostCount, the number
                                            // of points not created, and the translated error
                                            // code. It is shown through the dispatcher from inside
                                            // the import callback.
                                            if (!result)
                                            {
                                                this.Dispatcher.BeginInvoke(new Action(() =>
                                                {
                                                    UiMessageBox.ShowDialog(string.Format("设备点导入失败，剩余{0}个设备点未创建，原因：{1}", lostCount, Services.GetText(errorCode)));
                                                }));
                                            }
                                            // Passes on the import result, so a partly failed
                                            // import completes the wizard step with false.
                                            if (action != null)
                                            {
                                                action(result);
                                            }
                                        });
                                    }
                                    else if (!string.IsNullOrEmpty(error))
                                    {
                                        // Reading the table failed. The message is shown, but the
                                        // step still completes with success because
                                        // isAddDevicePoint is false.
                                        UiMessageBox.ShowDialog("导入设备点失败，原因：" + error);
                                    }
                                }
                            }
                            // Reached for a non-device object, a missing or unreadable point
                            // table, or an empty table; all of these report success.
                            if (isAddDevicePoint == false)
                            {
                                if (action != null)
                                {
                                    action(true);
                                }
                            }
                        });
                }
            }
            // For non-DDC objects and null, the flag is still false here, so success is reported
            // directly.
            if (isAddDevicePoint == false)
            {
                if (action != null)
                {
                    action(true);
                }
            }
        }
    }
}
