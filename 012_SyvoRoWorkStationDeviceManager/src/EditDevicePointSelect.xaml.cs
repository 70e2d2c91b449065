/*
 * Shows a popup dialog in which the user picks one analog input, analog output or digital signal
 * device point from a container. The constructor asks the server for the container's objects, and
 * the asynchronous reply goes to BangdingDataSource. That method filters the objects, sorts them
 * by Index, keeps them in m_NameObjectData and binds a DataTable view to PointDataSourse for the
 * grid. On OK, the Index in the selected row is matched back to its object, which is exposed
 * through SelectedDevicePoint before the dialog closes with an OK result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WelneTro;
using WelneTro.Common;
using WelneTro.MessageCommonStruct;
using WelneTro.Services;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using WelneTro.Utility.MultiLanguage;
using VCom.DeviceAPI;

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// EditDevicePointSelect.xaml 的交互逻辑
    /// </summary>
    public partial class EditDevicePointSelect : VCom.Windows.BasePopupDialog
    {
        #region Property
        
        /// <summary>
        /// Container Identification
        /// </summary>
        public UiObjectIdentity NameObject { get; set; }
     
        /// <summary>
        /// Combox DataSource
        /// </summary>
        public static readonly DependencyProperty PointDataSourseProperty = DependencyProperty.Register("PointData", typeof(DataView), typeof(EditDevicePointSelect));
        public DataView PointDataSourse
        {
            get { return (DataView)GetValue(PointDataSourseProperty); }
            set
            {
            
                SetValue(PointDataSourseProperty, value);
            }
        }

        public static readonly DependencyProperty NameObjectDataProperty = DependencyProperty.Register("NameObjectData", typeof(List<KeyValuePair<string, int>>), typeof(EditDevicePointSelect));
        public List<KeyValuePair<string, int>> NameObjectData
        {
            get { return (List<KeyValuePair<string, int>>)GetValue(NameObjectDataProperty); }
            set
            {
               
                SetValue(NameObjectDataProperty, value);
                
            }
        }



        public static readonly DependencyProperty SelectItemProperty = DependencyProperty.Register("SelectItem", typeof(Object), typeof(EditDevicePointSelect));
        public Object SelectItem
        {
            get { return GetValue(SelectItemProperty); }
            set{
                 SetValue(SelectItemProperty, value);
            }
        }

        /// <summary>
        /// Filtered, Index-sorted device points from the last load; btnOK_Click searches this list,
        /// and it stays null until a server reply has been bound.
        /// </summary>
        private List<UiNameObject> m_NameObjectData;



        /// <summary>
        /// Stays null unless OK is pressed with a row selected, so a caller should check the dialog
        /// result first.
        /// </summary>
        private UiNameObject m_selectedDevicePoint;
        /// <summary>
        /// Get Device point in result
        /// </summary>
        public UiNameObject SelectedDevicePoint
        {
            get { return m_selectedDevicePoint; }
        }

        #endregion

        #region 构造函数
        
        /// <summary>
        /// Largest Index among the loaded points after sorting, or -1 when none were loaded; for
        /// indices 5, 2, 9 it becomes 9.
        /// </summary>
        private int m_LaseIndex = -1;
        /// <summary>
        /// Server number for requests; the constructor replaces this initial instance with its
        /// argument.
        /// </summary>
        UiServerNO m_ServerNO = new UiServerNO();
        public EditDevicePointSelect(UiServerTcpCommunication communication, UiObjectIdentity ContainerObject, UiServerNO serverNo)
        {
            this.InitializeComponent();

          //If  selecting "Analog input", "Analog output", "DL signal", only display analog input,analog output and digital signal device point.
           

            this.NameObject = ContainerObject;
            this.m_ServerNO = serverNo;

            // With no communication object, no request is sent and the grid stays empty.
            if (communication != null)
            {
                
                // A device point manager container is queried for its sub-objects of class
                // DevicePoint, derived classes included; any other container is loaded as a whole
                // by its Id.
                if (UiNameObject.IsDerivedFrom(ContainerObject.ClassId, UiClassID.DevicePointMgr))
                {
                    // Captured by the callback below so that batches from several reply messages
                    // add up in one list.
                    List<UiNameObject> GetAllDevicePointList = new List<UiNameObject>();
                    var Message = new UiMessageBag(UiMessageBasic.GetSubObjectById, serverNo);
                    Message.MessageData.Add((UiObjectSaveMode.Unit | UiObjectSaveMode.MainAttribute | UiObjectSaveMode.WorkspaceList | UiObjectSaveMode.SubAttribute | UiObjectSaveMode.AssociateAttribute));
                    Message.MessageData.Add((object)new UiObjectIdentity(ContainerObject.ClassId, ContainerObject.Id));
                    Message.MessageData.Add(new List<GetSpecialSubObjectsType>() { new GetSpecialSubObjectsType() { ClassID = UiClassID.DevicePoint, IsDerivedClass = true } });
                    communication.SendMessageBag(Message, (comm, responseMessage, req) =>
                    {
                        // A missing or failed reply ends loading silently, leaving the grid
                        // unbound.
                        if (responseMessage == null || responseMessage.Head.ErrorCode.IsFailed())
                        {
                            return;
                        }
                        // Each reply carries one batch of objects in slot 2 of its message data.
                        foreach (var item in (List<UiNameObject>)responseMessage.MessageData[2])
                        {
                            GetAllDevicePointList.Add(item);
                        }
                        // Binding waits for the last message of the sequence, so the grid is
                        // filled once with the complete set.
                        if (!responseMessage.Head.HasFollowMsg)
                        {
                            BangdingDataSource(GetAllDevicePointList);
                        }

                    });
                }
                else
                {
                    //Get all device point in work space                    
                    var Message = new UiMessageBag(UiMessageBasic.GetLab, serverNo);
                    Message.MessageData.Add(ContainerObject.Id);
                    Message.MessageData.Add((UiObjectSaveMode.Unit | UiObjectSaveMode.MainAttribute | UiObjectSaveMode.WorkspaceList | UiObjectSaveMode.SubAttribute | UiObjectSaveMode.AssociateAttribute));
                    communication.SendMessageBag(Message, (comm, responseMessage, req) =>
                   {

                       if (responseMessage == null || responseMessage.Head.ErrorCode.IsFailed())
                       {
                           return;
                       }
                       // In this reply, the object list is in slot 1.
                       List<UiNameObject> GetAllDevicePointList = (List<UiNameObject>)responseMessage.MessageData[1];
                       BangdingDataSource(GetAllDevicePointList);

                   });

                }


            }

        }

        private void BangdingDataSource(List<UiNameObject> GetAllDevicePointList)
        {
            // Columns added without a type hold strings, so PointNumber stores the Index as text,
            // and btnOK_Click converts it back.
            DataTable dt = new DataTable();
            dt.Columns.Add("PointNumber");
            dt.Columns.Add("PointName");
            dt.Columns.Add("PointType");
            dt.Columns.Add("DevicePointObject", typeof(UiDevicePoint));
            List<UiNameObject> DevicePointLst = new List<UiNameObject>();
            foreach (UiNameObject obj in GetAllDevicePointList)
            {
                // Only analog input, analog output and digital signal objects pass; every other
                // class is dropped here.
                if (obj.ObjectClassId == UiClassID.AnaInput || obj.ObjectClassId == UiClassID.AnaOutput || obj.ObjectClassId == UiClassID.DigSignal)
                {
                    DevicePointLst.Add(obj);
                }

            }
            //Sort by index 
            DevicePointLst.Sort(delegate(UiNameObject oldNameObject, UiNameObject nextNameObject)
            {


                if ((oldNameObject as UiDevicePoint).Index > (nextNameObject as UiDevicePoint).Index)
                {
                    return 1;
                }
                if ((oldNameObject as UiDevicePoint).Index == (nextNameObject as UiDevicePoint).Index)
                {
                    return 0;
                }
                return -1;
            });

            m_NameObjectData = DevicePointLst;
            if (m_NameObjectData.Count > 0)
            {
                // After the ascending sort, the last element holds the largest Index.
                this.m_LaseIndex = (m_NameObjectData[m_NameObjectData.Count - 1] as UiDevicePoint).Index;
            }
            foreach (UiNameObject obj in m_NameObjectData)
            {
                if (obj.ObjectClassId == UiClassID.AnaInput || obj.ObjectClassId == UiClassID.AnaOutput || obj.ObjectClassId == UiClassID.DigSignal)
                {
                    // One row per point, in sorted order, keeping the object itself in
                    // DevicePointObject next to its display columns.
                    DataRow dr = dt.NewRow();
                    dr["PointNumber"] = (obj as UiDevicePoint).Index;
                    dr["PointName"] = (obj as UiDevicePoint).FullName;
                    dr["PointType"] = Services.GetText(obj.ObjectClassId);
                    dr["DevicePointObject"] = obj;
                    dt.Rows.Add(dr);
                }
            }
            // Setting the dependency property replaces the view shown by anything bound to it.
            PointDataSourse = dt.DefaultView;
        }

        #endregion

        #region 响应事件
        /// <summary>
        /// 确认
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Without a selection, pressing OK does nothing and the dialog stays open.
            if (DataPresenter1.SelectedItems != null && DataPresenter1.SelectedItems.Count > 0)
            {
                DataRowView sl = (DataPresenter1.SelectedItem as DataRowView);
                // Column 0 is PointNumber, stored as a string, so it is converted back to the
                // integer Index.
                int pointIndex = Convert.ToInt32(sl.Row.ItemArray[0]);

                // Single requires exactly one loaded point with this Index and throws if there is
                // none or more than one.
                var r = m_NameObjectData.Single(nameObject =>
                {
                    if ((nameObject as UiDevicePoint).Index == pointIndex)
                    {
                        return true;
                    }
                    return false;

                });
                m_selectedDevicePoint = r;
                // Setting the OK result lets the caller read SelectedDevicePoint.
                DialogResult = VCom.Windows.DialogResult.OK; ;
                
            }
        }
        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes without setting an OK result or a selected point.
            Close();
        }

        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            // Opens help owned by this dialog.
            WelneTro.Services.HelpService.Help.ShowHelp(this, "");
        }
        #endregion
    }
}
