/*
 * Wizard window that creates or edits one device point and returns it to the caller through a
 * callback. The constructor decides between create and edit mode and stores the point being worked
 * on in the base wizard's initiator field. Finished later passes that same point to
 * FinishedEditDevicePoint.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using VCom.Windows;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using WelneTro.Common;

namespace SyvoRo.WorkStation.DeviceManager
{
    public class DeviceOptionWizardWindow : BaseWizardWindow
    {
        /// <summary>事件：完成操作</summary> 
        public Action<UiDevicePoint> FinishedEditDevicePoint { get; set; }

        /// <summary>属性：通信类</summary> 
        protected UiServerTcpCommunication m_communicator = null;
        public UiServerTcpCommunication Communicator
        {
            get { return m_communicator; }
            set { m_communicator = value; }
        }

        /// <summary>构造函数</summary>
        public DeviceOptionWizardWindow(UiServerTcpCommunication communicator, UiClassID uiClassID, UiDevicePoint editNameObject = null)
        {
            m_communicator = communicator;
            // Create mode is chosen when no point is given or its Id is -1. A fresh object of
            // uiClassID is then built, and it is null if that class does not produce a
            // UiDevicePoint.
            if (editNameObject == null || editNameObject.Id == -1)
            {
                m_isCreate = true;
                editNameObject = UiNameObject.CreateObject(uiClassID) as UiDevicePoint;
            }
            else
            {
                m_isCreate = false;
            }
            m_initiator = editNameObject;
        }

        /// <summary>函数：完成操作</summary> 
        public override void Finished(Action<bool> action)
        {
            // Nothing is reported if the initiator is not a UiDevicePoint or no callback has been
            // assigned.
            UiDevicePoint devicePoint = m_initiator as UiDevicePoint;
            if (devicePoint != null && this.FinishedEditDevicePoint != null)
            {
                FinishedEditDevicePoint(devicePoint);
            }
        }
    }
}
