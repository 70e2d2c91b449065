/*
 * Handles the map menu command that opens a device-point control. It reads a class id and a point
 * id from ObjectDatas, loads that point, and then finds its parent device in the server tree. From
 * the device object it derives a device model number and passes it with the point to
 * DevicePointControlManager to show the control. Each step runs in an asynchronous callback, and a
 * missing piece at any step silently ends the chain.
 */
using System;
using System.Windows;
using VCom.Windows;
using SyvoRo.MapControl;
using WelneTro.UiObject;
using WelneTro.Tree;
using VCom.Windows.Common;
using SyvoRo.Data;

namespace SyvoRo.DevicePointControl
{
    public class DevicePointMapControlMenu : BaseMapMenuShowObject
    {
        public void OnShowPointControl()
        {
            // ObjectDatas is expected to hold the class id at index 0 and the point id at index 1.
            // With fewer than two entries, nothing happens.
            object[] objs = ObjectDatas;
            if (objs.Length < 2)
            {
                return;
            }
            UiClassID uiClassID = (UiClassID)objs[0];
            int devicePointId = Convert.ToInt32(objs[1]);
            if (Communication != null)
            {
                UiNameObjectManager.Single.GetNameObject(Communication, devicePointId, uiClassID, (obj) =>
                {
                    if (obj != null)
                    {
                        UiDevicePoint dp = obj as UiDevicePoint;
                        if (dp != null)
                        {
                            int deviceId = dp.ParentDeviceID;                            
                            GetDeviceModelId(deviceId, (deviceModel) =>
                            {
                                // A model of 0 means no device type could be resolved, so no
                                // control is shown.
                                if (deviceModel != 0)
                                {
                                    DevicePointControlManager.Single.ShowDevicePointControl(deviceModel, dp, Communication, (result)=>
                                    {

                                    });
                                }
                            });
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Finds the device node under the communication's top-level server node and loads its
        /// object. It reports DeviceType for classes derived from the Modbus TCP base and
        /// ComDeviceType for classes derived from the COM base, and 0 otherwise. If no node is
        /// found, action is never called.
        /// </summary>
        private void GetDeviceModelId(int deviceId, Action<int> action)
        {
            UiTreeDataNode devNode = FrameworkWindowHolder.FrameworkWindow.ServerManager.TreeData.GetDeviceNode(Communication.TopLevelServerNodeID, deviceId);
            if (devNode != null)
            {
                UiNameObjectManager.Single.GetNameObject(Communication, devNode.ObjectInfo.Id, devNode.ObjectInfo.ObjectClassId, (deviceObject) =>
                {
                    int deviceType = 0;
                    if (deviceObject != null)
                    {
                        if (UiNameObject.IsDerivedFrom(deviceObject.ObjectClassId, UiClassID.UI_CLASS_ID_UiModBusTcpDeviceBase))
                        {
                            UiModbusTcpDeviceBase modbusDevice = deviceObject as UiModbusTcpDeviceBase;
                            if (modbusDevice != null)
                            {
                                deviceType = modbusDevice.DeviceType;
                            }
                        }
                        else if (UiNameObject.IsDerivedFrom(deviceObject.ObjectClassId, UiClassID.UI_CLASS_ID_UiComDeviceBase))
                        {
                            UiComDeviceBase comDevice = deviceObject as UiComDeviceBase;
                            if (comDevice != null)
                            {
                                deviceType = comDevice.ComDeviceType;
                            }
                        }
                    }
                    if (action != null)
                    {
                        action(deviceType);
                    }
                });
            }
        }
    }
}
