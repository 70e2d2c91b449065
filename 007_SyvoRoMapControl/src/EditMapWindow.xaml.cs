/*
 * Shows a filtered server object tree beside a points grid, and fills the grid from the server
 * when a device node gets focus. For a device node, a name-object request fetches the device. Its
 * callback then sends an object read for analog limit point sub-objects, and the returned points
 * become rows of a DataTable exposed through DataSourse. Other nodes, and any left click on the
 * tree, reset the grid to one blank row. The arrow button collapses or restores the tree and
 * resizes the enclosing popup dialog, and closing the host window detaches the tree.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WelneTro.Tree;
using System.Windows.Media.Animation;
using System.Data.Common;
using Microsoft.Win32;
using VCom.Windows;
using WelneTro.UiMessage;
using WelneTro.Utility.MultiLanguage;
using WelneTro.UiObject;
using WelneTro.MessageCommonStruct;
using WelneTro;

using System.Windows.Resources;
using System.Windows.Input;



namespace SyvoRo.MapControl
{
    /// <summary>
    /// EditMapWindow.xaml 的交互逻辑
    /// </summary>
    public partial class EditMapWindow : UserControl
    {
        #region
        /// <summary>
        /// Icon paths swapped into LeftButtonImage when the tree panel is toggled: the right-button
        /// icon while collapsed, the left-button icon while shown.
        /// </summary>
        private string m_LeftImagePath = @"pack://siteoforigin:,,,/Images/EditeImageIcon/leftButton.ico";
        private string m_RightImagePath = @"pack://siteoforigin:,,,/Images/EditeImageIcon/rightButton.ico";

        #endregion
        #region Dependency

        /// <summary>
        /// Registered without metadata, so each of these properties starts at its type's default
        /// (null for Uri and DataView, Visible for Visibility) until set in code or XAML.
        /// </summary>
        private static DependencyProperty LeftButtonImageProperty = DependencyProperty.Register("LeftButtonImage",
                                                            typeof(Uri), typeof(EditMapWindow));

        private static DependencyProperty RightButtonImageProperty = DependencyProperty.Register("RightButtonImage",
                                                                   typeof(Uri), typeof(EditMapWindow));

        private static DependencyProperty LeftButtonVisibilityProperty = DependencyProperty.Register("LeftButtonVisibility",
                                                                typeof(Visibility), typeof(EditMapWindow));

        private static DependencyProperty RightButtonVisisbilityProperty = DependencyProperty.Register("RightButtonVisisbility",
                                                                 typeof(Visibility), typeof(EditMapWindow));

        /// <summary>
        /// Backs DataSourse; each assignment replaces the whole view, which is how the grid
        /// receives new points.
        /// </summary>
        private static DependencyProperty DataSouseProperty = DependencyProperty.Register("DataSourse",
                                                                 typeof(DataView), typeof(EditMapWindow));



        #endregion

        #region Field
        #endregion
        
        public EditMapWindow()
        {
            InitializeComponent();
            // The tree shows only nodes matched by these filter items; the device class filter
            // also sets IsControlSubs.
            uitree.TreeView.FilterItems.Add(new WelneTro.Tree.FilterItem(WelneTro.UiObject.UiClassID.UiEngineeringView));
            uitree.TreeView.FilterItems.Add(new WelneTro.Tree.FilterItem(WelneTro.UiObject.UiClassID.UiEngineeringMapView));
            uitree.TreeView.FilterItems.Add(new WelneTro.Tree.FilterItem(WelneTro.UiObject.UiClassID.UiOperateMapView));
            uitree.TreeView.FilterItems.Add(new WelneTro.Tree.FilterItem(WelneTro.UiObject.UiClassID.UiDeviceClassView) { IsControlSubs = (true) });
            // The data load waits for the tree's Loaded event, and that handler removes itself.
            uitree.TreeView.Loaded += new RoutedEventHandler(uitree_Loaded);
            uitree.TreeView.FocusedNodeChanged += new EventHandler<WelneTro.Tree.FocusedNodeChangedEventArgs>(TreeView_FocusedNodeChanged);
            uitree.TreeView.MouseLeftButtonDown += new MouseButtonEventHandler(TreeView_MouseLeftButtonDown);
            // Size changes of editPanel are copied onto this control's Width and Height.
            editPanel.SizeChanged += new SizeChangedEventHandler(editPanel_SizeChanged);
            // The host window can only be found once the control sits in a parent chain, so its
            // Closed hook is added on Loaded.
            this.Loaded += new RoutedEventHandler(EditMapWindow_Loaded);


        }

        private void EditMapWindow_Loaded(object sender, RoutedEventArgs e)
        {

            // Returns null when no Window is found, and the close hook is then skipped.
            Window win = getPrentWin(this);
            if (win != null)
            {
                win.Closed += new EventHandler(win_Closed);
            }

        }
        /// <summary>
        /// 关闭窗口时关闭树为了给下次系统为空的状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void win_Closed(object sender, EventArgs e)
        {
            // Detaching the tree from leftPanel and from the focus handler leaves it free for the
            // next window; the -= works because a new delegate for the same method and target
            // compares equal.
            leftPanel.Children.Remove(uitree);
            uitree.TreeView.FocusedNodeChanged -= new EventHandler<WelneTro.Tree.FocusedNodeChangedEventArgs>(TreeView_FocusedNodeChanged);
        }


        /// <summary>
        /// 找到父容器
        /// </summary>
        /// <param name="fream"></param>
        /// <returns></returns>
        private Window getPrentWin(FrameworkElement fream)
        {
            // Walks the logical Parent chain recursively: returns the first Window, or null once
            // the chain ends or reaches a parent that is not a FrameworkElement.
            Window win = fream.Parent as Window;
            if (win != null)
            {
                return win;
            }
            if (win == null)
            {
                if (fream.Parent is FrameworkElement)
                {
                    return getPrentWin((FrameworkElement)fream.Parent);
                }
            }
            return null;

        }


        void TreeView_FocusedNodeChanged(object sender, WelneTro.Tree.FocusedNodeChangedEventArgs e)
        {

             // SelectData is updated even when no node has focus, in which case it becomes null.
             WelneTro.Tree.UiTreeNode treeNode = uitree.TreeView.FocusedNode;
             SelectData = uitree.TreeView.FocusedNode;
                    // Only device nodes trigger the server round trip: the class must derive from
                    // UiDeviceClassView and not be UiClassView itself.
                    if (treeNode!=null && WelneTro.UiObject.UiNameObject.IsDerivedFrom(treeNode.DataNode.ObjectInfo.ObjectClassId, WelneTro.UiObject.UiClassID.UiDeviceClassView)
                        && treeNode.DataNode.ObjectInfo.ObjectClassId != WelneTro.UiObject.UiClassID.UiClassView)
                    {
                        // MessageData for the name-object request is [save mode LoadSubObjects,
                        // list holding the node's identity].
                        WelneTro.UiMessage.UiMessageBag responseMsg = new UiMessageBag(UiMessageTypeDef.UiGetListNameObjectRequest,
                                    treeNode.DataNode.ServerNO, MsgProperty.None, false);
                        responseMsg.MessageData = new List<object>();
                        responseMsg.MessageData.Add(WelneTro.UiObject.UiObjectSaveMode.LoadSubObjects);
                        List<UiObjectIdentity> objlist = new List<UiObjectIdentity>();
                        objlist.Add(new UiObjectIdentity(treeNode.DataNode.ObjectInfo.ObjectClassId, treeNode.DataNode.ObjectInfo.Id));
                        responseMsg.MessageData.Add(objlist);
                        // The callback sends the second request through the captured treeNode's
                        // server, so it reaches the device's own server even if focus has moved.
                        UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(uitree.TreeView.FocusedNode.DataNode.ServerNode).SendMessageBag(responseMsg,
                            delegate(UiServerTcpCommunication com, UiMessageBag responseObjectInfo, UiMessageBag requestMsg)
                              {
                                  // A null response ends the chain without touching the grid.
                                  if (responseObjectInfo == null)
                                  {
                                      return;
                                  }
                                  // The returned objects sit at index 1 of the response data, and
                                  // the first one is cast to the device type.
                                  List<UiNameObject> retObjList = (List<UiNameObject>)(responseObjectInfo.MessageData[1]);
                                  UiDeviceBase obj = (UiDeviceBase)retObjList[0];
                                  // MessageData for the read is [LoadSubObjects, the node's
                                  // identity, sub-object filter]; the filter asks for
                                  // UiAnalogLimitPoint and, with IsDerivedClass, its derived
                                  // classes.
                                  UiMessageBag msg = new UiMessageBag(UiMessageCommonStructID.OBJECT_READ, treeNode.DataNode.ServerNO, MsgProperty.None, false);
                                  msg.MessageData = new List<object>();
                                  msg.MessageData.Add(UiObjectSaveMode.LoadSubObjects);
                                  msg.MessageData.Add(new UiObjectIdentity(treeNode.DataNode.ObjectInfo.ObjectClassId, treeNode.DataNode.ObjectInfo.Id));
                                  List<GetSpecialSubObjectsType> typelist = new List<GetSpecialSubObjectsType>();
                                  GetSpecialSubObjectsType t = new GetSpecialSubObjectsType()
                                  {
                                      ClassID = UiClassID.UiAnalogLimitPoint,
                                      IsDerivedClass = true,

                                  };

                                  typelist.Add(t);
                                  msg.MessageData.Add(typelist);
                                  UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(treeNode.DataNode.ServerNode).SendMessageBag(msg, delegate(UiServerTcpCommunication subcom, UiMessageBag responseDevicePoint, UiMessageBag subrequestMsg)
                                      {
                                          // A null response leaves the grid as it was.
                                          if (responseDevicePoint == null)
                                          {
                                              return;
                                          }
                                          // Columns are added by name only, so each holds strings
                                          // and the ClassID and ID values are stored as their
                                          // text; PointIcon and PointArea are never filled and
                                          // stay DBNull.
                                          DataTable dt = new DataTable();
                                          dt.Columns.Add("PointIcon");
                                          dt.Columns.Add("PointName");
                                          dt.Columns.Add("PointType");
                                          dt.Columns.Add("PointValue");
                                          dt.Columns.Add("PointUnits");
                                          dt.Columns.Add("PointArea");
                                          dt.Columns.Add("PointDescript");
                                          dt.Columns.Add("ClassID");
                                          dt.Columns.Add("ID");
                      
                     

                                          // Points are at index 2 of the read response, and each
                                          // is cast to UiDevicePoint.
                                          List<UiNameObject> retPointObjList = (List<UiNameObject>)(responseDevicePoint.MessageData[2]);
                                          foreach (UiDevicePoint dp in retPointObjList)
                                          {
                                              // GetValueDesc fills desc through the ref parameter.
                                              string desc = "";
                                              dp.GetValueDesc(ref desc);
                                              DataRow dr = dt.NewRow();
                                              dr["PointName"] = dp.FullName;
                                              dr["ClassID"] = (int)dp.ObjectClassId;
                                              dr["ID"] = dp.Id;
                                              // Units default to empty and are filled only for
                                              // UiAnalogPoint below.
                                              dr["PointUnits"] = "";
                                              dr["PointType"] = Services.GetText(dp.ObjectClassId);
                                              dr["PointValue"] = dp.ValueString;
                                              dr["PointDescript"] = desc;
                       


                                              UiClassID id = dp.ObjectClassId;
                                              // Matches the exact class id, so a class derived
                                              // from UiAnalogPoint keeps empty units.
                                              switch (id)
                                              {
                                                  case UiClassID.UiAnalogPoint:
                                                      UiAnalogPoint point = (UiAnalogPoint)dp;

                                                      dr["PointUnits"] = point.Units;
                                                      break;

                                                  default:
                                                      break;
                                              }

                                              dt.Rows.Add(dr);

                                          }
                                          // The table is published only after every point is
                                          // added, so the grid receives the full set in one
                                          // assignment.
                                          DataSourse = dt.DefaultView;
                                      });

                              });
                    }
                    else
                    {
                        // Non-device nodes get a seven-column table with one row of empty strings,
                        // so the grid shows a single blank line; ClassID and ID are absent here.
                        DataTable dt = new DataTable();
                        dt.Columns.Add("PointIcon");
                        dt.Columns.Add("PointName");
                        dt.Columns.Add("PointType");
                        dt.Columns.Add("PointValue");
                        dt.Columns.Add("PointUnits");
                        dt.Columns.Add("PointArea");
                        dt.Columns.Add("PointDescript");
                        DataRow dr = dt.NewRow();
                        dr[0] = "";
                        dr[1] = "";
                        dr[2] = "";
                        dr[3] = "";
                        dr[4] = "";
                        dr[5] = "";
                        dr[6] = "";
                        dt.Rows.Add(dr);
                        DataSourse = dt.DefaultView;
                  

                    }

        }


        void uitree_MouseDown(object sender, MouseButtonEventArgs e)
        {

        }

        #region public property
        /// <summary>
        /// Reads and writes the DataSouseProperty value, so bindings to DataSourse follow every new
        /// view.
        /// </summary>
        public DataView DataSourse
        {
            get
            {
                return (DataView)this.GetValue(DataSouseProperty);
            }
            set
            {

                this.SetValue(DataSouseProperty, value);
            }
        }
        /// <summary>
        /// Plain field, so setting SelectData raises no change notification.
        /// </summary>
        private object m_SelectData;
        public object SelectData
        {
            get
            {
                return m_SelectData;
            }
            set
            {
                m_SelectData = value;
            }
        }
        #endregion

        #region private method
        void uitree_Loaded(object sender, RoutedEventArgs e)
        {

            // Loads the server manager's tree data, starting from its root node.
            uitree.TreeView.LoadData(FrameworkWindowHolder.FrameworkWindow.ServerManager.TreeData,
                FrameworkWindowHolder.FrameworkWindow.ServerManager.TreeData.RootNode);
            UiTreeView tree = sender as UiTreeView;
            // Removing the handler makes the load happen only on the first Loaded, even if the
            // tree is loaded again.
            tree.Loaded -= new RoutedEventHandler(uitree_Loaded);
        }

        
        private void TreeView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Any left click while a node has focus resets the grid to the same blank seven-column
            // row used for non-device nodes.
            if (uitree.TreeView.FocusedNode != null)
            {
                DataTable dt = new DataTable();
                dt.Columns.Add("PointIcon");
                dt.Columns.Add("PointName");
                dt.Columns.Add("PointType");
                dt.Columns.Add("PointValue");
                dt.Columns.Add("PointUnits");
                dt.Columns.Add("PointArea");
                dt.Columns.Add("PointDescript");
                DataRow dr = dt.NewRow();
                dr[0] = "";
                dr[1] = "";
                dr[2] = "";
                dr[3] = "";
                dr[4] = "";
                dr[5] = "";
                dr[6] = "";
                dt.Rows.Add(dr);
                DataSourse = dt.DefaultView;
            }
        }
        #endregion

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Walks up the visual tree; the first step moves past the direct parent, so the check
            // starts at the grandparent and can reach the root.
            DependencyObject parent = VisualTreeHelper.GetParent(this);
            while (VisualTreeHelper.GetParent(parent)!=null)
            {
                parent = VisualTreeHelper.GetParent(parent);
                if (parent is BasePopupDialog)
                {
                    BasePopupDialog win = parent as BasePopupDialog;
                    // With the right panel collapsed, the toggle does nothing.
                    if (rightPanel.Visibility == Visibility.Collapsed)
                    {
                        return;
                    }
                    // Collapsing the tree narrows the dialog by uitree.Width and moves rightPanel
                    // to column 0, and restoring reverses each step; for example a 900-wide dialog
                    // with a 250-wide tree becomes 650, then 900 again.
                    if (leftPanel.Visibility == Visibility.Visible)
                    {
                        leftPanel.Visibility = Visibility.Collapsed;
                        win.Width -= uitree.Width;
                        this.SetValue(LeftButtonImageProperty, new Uri(m_RightImagePath));
                        this.SetValue(RightButtonVisisbilityProperty, (Visibility.Hidden));
                        Grid.SetColumn(rightPanel, 0);

                    }
                    else
                    {
                        leftPanel.Visibility = Visibility.Visible;
                        win.Width += uitree.Width;
                        this.SetValue(LeftButtonImageProperty, new Uri(m_LeftImagePath));
                        this.SetValue(RightButtonVisisbilityProperty, (Visibility.Visible));
                        Grid.SetColumn(rightPanel, 2);
                    }
                    // Only the first BasePopupDialog found on the way up is resized.
                    return;
                }

            }
           


        }
        void editPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // realSize is a zero Size: Width and Height copy editPanel's new size, for example 800
            // by 600, while RenderSize is set to zero width and height.
            Size realSize = new Size();
            this.Width = e.NewSize.Width;
            this.Height = e.NewSize.Height;
            this.RenderSize = realSize;


        }
    }







}
