/*
 * Opens the right editor for a device point and sends the chosen value to the server.
 * ShowDevicePointControl shows a toggle dialog for digital points. Other points get a
 * BaseDevicePointControl, picked by point class and numeric display format, inside a generic
 * dialog. SetDevicePointValue checks the device's permission attribute and packs the device id,
 * point index and value as JSON into a MSG_0x00020003 request. It reports success or failure
 * through the caller's callback. Point limits come from the model's point configuration, looked up
 * by model id and point index.
 */
using SyvoRo.DevicePointConverterLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessage;
using WelneTro.UiMessageID;
using WelneTro.UiObject;
using VCom.Windows;
using VCom.Windows.Common;
using VCom.Windows.Controls.Editor;
using System.Windows;

namespace SyvoRo.DevicePointControl
{
    /// <summary>
    /// 点值控制管理
    /// </summary>
    public class DevicePointControlManager
    {
        private static DevicePointControlManager s_Manager;
        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public static DevicePointControlManager Single
        {
            get
            {
                if (s_Manager == null)
                {
                    s_Manager = new DevicePointControlManager();
                }

                return s_Manager;
            }
        }

        private DevicePointControlManager()
        {
        }

        public void ShowDevicePointControl(int modelId, UiDevicePoint devicePoint, UiServerTcpCommunication communication, Action<bool> action)
        {
            // Nothing is shown when the point or connection is null.
            if (devicePoint != null && communication != null)
            {
                //数字量采用按钮控制
                if (devicePoint.ObjectClassId == UiClassID.DIGITAL_POINT)
                {
                    // Digital points skip the generic editor; the toggle dialog sends its own set
                    // request.
                    DigitalDevicePointDialog dialog = new DigitalDevicePointDialog(communication, devicePoint);
                    dialog.ShowDialog();
                    return;
                }

                // A null control, as for a numeric format with no editor, means no dialog is
                // opened.
                BaseDevicePointControl control = GetDevicePointControl(modelId, devicePoint);
                if (control != null)
                {
                    DevicePointControlDialog dialog = new DevicePointControlDialog();
                    dialog.SetDevicePointInfo(communication, devicePoint,control);
                    dialog.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Chooses the editor: for numeric points the DataType is read as a
        /// DevicePointDisplayFormat, and every other class gets the default editor.
        /// </summary>
        private BaseDevicePointControl GetDevicePointControl(int modelId, UiDevicePoint devicePoint)
        {
            BaseDevicePointControl control = null;
            //数值型
            if (devicePoint.ObjectClassId == UiClassID.NUMERIC_POINT)
            {
                // A point whose class id says numeric but which isn't a UiNumericPoint yields
                // null.
                UiNumericPoint numericPoint = devicePoint as UiNumericPoint;
                if (numericPoint != null)
                {
                    DevicePointDisplayFormat showType = (DevicePointDisplayFormat)numericPoint.DataType;
                    switch (showType)
                    {
                        //点是枚举值类型
                        case DevicePointDisplayFormat.Default:
                            // A non-empty Values collection means the point takes one of a fixed
                            // set of values, so a selection editor replaces free input.
                            if (numericPoint.Values != null && numericPoint.Values.Count > 0)
                            {
                                control = new SelectValueDevicePointControl();
                            }
                            else
                            {
                                DefaultDevicePointControl userControl = new DefaultDevicePointControl();
                                // Length and range limits are applied only when the model
                                // configures this point index; otherwise SetValueData isn't
                                // called.
                                DevicePointRelationInfo info = GetDevicePointConfig(modelId, devicePoint.Index);
                                if (info != null)
                                {
                                    userControl.SetValueData(info.ValueLength, info.MinValue, info.MaxValue);
                                }
                                control = userControl;
                            }
                            break;
                        //IP地址
                        case DevicePointDisplayFormat.IP:
                            control = new IPDevicePointControl();
                            break;
                        case DevicePointDisplayFormat.BaudRate:
                            control = new BaudRateDevicePointControl(modelId);
                            break;
                    }
                }
            }
            else
            {
                DefaultDevicePointControl userControl = new DefaultDevicePointControl();
                DevicePointRelationInfo info = GetDevicePointConfig(modelId, devicePoint.Index);
                if (info != null)
                {
                    userControl.SetValueData(info.ValueLength, info.MinValue, info.MaxValue);
                }
                control = userControl;
            }

            // Formats without a case in the switch, such as Model or Version, return null here.
            return control;
        }

        /// <summary>
        /// Returns null when the model has no configuration, its point table is null or empty, or
        /// the index is absent.
        /// </summary>
        private DevicePointRelationInfo GetDevicePointConfig(int modelId,int devicePointIndex)
        {
            DevicePointRelationInfo configInfo = null;
            DevicePointConfigInfo info = DevicePointConfigManager.Single.GetDevicePointConfigInfo(modelId);
            if (info != null)
            {
                Dictionary<int, DevicePointRelationInfo> pointList = DevicePointConfigManager.Single.GetDevicePointRelationInfoList(info);
                if (pointList != null && pointList.Count > 0)
                {
                    if (!pointList.TryGetValue(devicePointIndex, out configInfo))
                    {
                        configInfo = null;
                    }
                }
            }
            return configInfo;
        }

        //设置点值
        internal void SetDevicePointValue(UiServerTcpCommunication communication, UiDevicePoint devicePoint, object devicePointValue, Action<bool> action)
        {
            // Any null argument ends the request at once with action(false); a null value is what
            // IPDevicePointControl returns for invalid input.
            if (communication == null || devicePoint == null || devicePointValue == null)
            {
                if (action != null)
                {
                    action(false);
                }
                return;
            }

            // Device node in the server tree; when it isn't found, the permission check is skipped
            // and the request still goes out.
            WelneTro.Tree.UiTreeDataNode devicenode = SyvoRo.Data.ServerManager.GlobalServerManager.TreeData.GetDeviceNode(communication.TopLevelServerNodeID, devicePoint.ParentDeviceID);
            if (devicenode != null)
            {
                //判断是否具有设置点值的权限
                bool bHaveAuth = devicenode.ObjectInfo.NameObjectAttributeAttribute.TestAttribute(WelneTro.UiObject.UiClassID.STA_DEVICE, 117452801);
                // The device's attribute set must carry this fixed code under STA_DEVICE to allow
                // setting point values.
                if (!bHaveAuth)
                {
                    if (action != null)
                    {
                       action(false);
                    }
                    return;
                }
            }

            SetDevicePointActionParam param = new SetDevicePointActionParam();
            param.DevicePointIndex = devicePoint.Index;
            param.DevicePointValue = devicePointValue;
            param.DeviceId = devicePoint.ParentDeviceID;
            // The JSON keys follow SetDevicePointActionParam's property names. The text is encoded
            // as UTF-16 little-endian, since Encoding.Unicode is used.
            string jsonString = DynamicJson.Serialize(param);
            byte[] actionParam = Encoding.Unicode.GetBytes(jsonString);

            UiMessageBag bag = new UiMessageBag(UiMsgID.MSG_0x00020003, communication.TopLevelServerNO);
            // Field order in the message is part of the request: device id, action type, a count
            // of 1, the JSON parameter bytes, then an empty byte array.
            bag.MessageData.Add(devicePoint.ParentDeviceID);
            bag.MessageData.Add(ModbusDeviceAction.ModbusDeviceDevicePointSet);//设置点值 

            bag.MessageData.Add(1);//默认行业只有一个
            bag.MessageData.Add(actionParam);//设置点的点
            bag.MessageData.Add(new byte[0]);//设置点的值

            //发送操作请求
            UiMsg20003Helper.Send20003MessageBag(communication, bag, (comm, rndMsg, sndMsg) =>
            {
                //请求发送成功
                if (rndMsg != null)
                {
                    // The first callback reports failure only when the reply carries a failing
                    // error code; success is left to the second callback.
                    if (ResultCodeEnumJudgeHelper.IsFailed(rndMsg.Head.ErrorCode))
                    {
                        if (action != null)
                        {
                            action(false);
                        }
                    }
                }
            }, (comm, actionInfo, rndMsg, sndMsg) =>
            {
                // Reports IsActionOK from the action info, or false when none arrived.
                bool result = false;
                if (actionInfo != null)
                {
                    result = actionInfo.IsActionOK;
                }

                if (action != null)
                {
                    action(result);
                }
            });
        }

    }

    /// <summary>
    /// Pairs a UI class and numeric point type with an editor assembly name; plain get/set storage
    /// only.
    /// </summary>
    internal class DevicePointControlConfig
    {
        /// <summary>
        /// UI类型
        /// </summary>
        private UiClassID m_ClassID;
        /// <summary>
        /// 数值型点值类型
        /// </summary>
        private int m_DevicePointType;
        
        /// <summary>
        /// 数值型点值类型对应的点值控制程序集
        /// </summary>
        private string m_DevicePointControlAssembly;
        public UiClassID ClassID
        {
            get { return m_ClassID; }
            set { m_ClassID = value; }
        }

        public int DevicePointType
        {
            get { return m_DevicePointType; }
            set { m_DevicePointType = value; }
        }

        public string DevicePointControlAssembly
        {
            get { return m_DevicePointControlAssembly; }
            set { m_DevicePointControlAssembly = value; }
        }
    }

    //设置点值参数
    class SetDevicePointActionParam
    {
        /// <summary>
        /// Property names become JSON keys in the request, so renaming them changes the payload.
        /// </summary>
        public int DeviceId { get; set; }

        public int DevicePointIndex { get; set; }
        public object DevicePointValue { get; set; }
    }
}
