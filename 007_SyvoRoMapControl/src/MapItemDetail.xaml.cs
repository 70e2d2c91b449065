/*
 * Shows a popup panel for one map graphic item. Its help button looks up the alarm pictures
 * configured for that item and plays them. The three-argument constructor asks the server for the
 * plan manager, and until the reply arrives and stores it the help button finds no plan tables.
 * The plan tables are keyed by the top-level server number. Each one maps an object key (class ID
 * in the high 32 bits, object ID in the low 32) to a table from the item's attribute ID to an
 * alarm picture ID. ShowDetail tries the item's own key first, then climbs the resource tree
 * through getParentAlarm to use a parent's table.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using VCom.Windows;
using WelneTro.MapCtrl;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using System.Collections.Generic;
using WelneTro.Tree;
using VCom.Windows.Dialog;
using WelneTro.MessageCommonStruct;
using WelneTro.Utility.MultiLanguage;

namespace SyvoRo.MapControl
{
    public partial class MapItemDetail: UserControl
    {
        /// <summary>
        /// Filled only by the reply to the request sent in the three-argument constructor. It stays
        /// null until then, and btnHelp_Click skips every plan lookup while it is null.
        /// </summary>
        private UiPlanManager m_PlanManager;

        private WelneTro.UiMessage.UiServerTcpCommunication m_TcpCom;

        private FlashCacheManager m_FlashCache;

        public static readonly DependencyProperty DetailDescriptionProperty =DependencyProperty.Register("DetailDescription", typeof(string), typeof(MapItemDetail));

        /// <summary>
        /// Replaced by the popup passed to the constructor. It is used to shift the popup on resize
        /// and to close it after a picture has been shown.
        /// </summary>
        private Popup m_popup = new Popup();


        public static readonly DependencyProperty DetailFullpathProperty = DependencyProperty.Register("DetailFullpath", typeof(string),
            typeof(MapItemDetail));

        public static readonly DependencyProperty NameObjectDescriptionProperty =
            DependencyProperty.Register("NameObjectDescription", typeof(string),
                                        typeof(MapItemDetail));

        public static readonly DependencyProperty NameObjectFullPathProperty =
            DependencyProperty.Register("NameObjectFullPath", typeof(string),
                                        typeof(MapItemDetail));

        public static readonly DependencyProperty HelpButtonVisibilityProperty =
            DependencyProperty.Register("HelpButtonVisibility", typeof(Visibility),
                                        typeof(MapItemDetail), new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Sets only the localized captions and leaves the item, connection and flash cache unset.
        /// btnHelp_Click reads m_graitem.Value, which throws when no item was supplied, so a
        /// working help button needs the three-argument overload.
        /// </summary>
        public MapItemDetail(Popup popup)
        {
            this.InitializeComponent();
            m_popup = popup;
            DetailTitle = MultiLanguageHelper.GetMultiLanguage("ShowMapControl.ShowCellDetail");
            DetailDescription = MultiLanguageHelper.GetMultiLanguage("ShowMapControl.Description");
            DetailFullpath = MultiLanguageHelper.GetMultiLanguage("ShowMapControl.FullPath");
        }

        public string DetailDescription
        {
            get { return (string)GetValue(DetailDescriptionProperty); }
            set { SetValue(DetailDescriptionProperty, value); }
        }

        public string DetailFullpath
        {
            get { return (string)GetValue(DetailFullpathProperty); }
            set { SetValue(DetailFullpathProperty, value); }
        }

        public string DetailTitle
        {
            get { return txtTitle.Text; }
            set { txtTitle.Text = value; }
        }

        private GraphicItem? m_graitem = null;

        public MapItemDetail(Popup popup,GraphicItem graItem,UiServerTcpCommunication comm):this(popup)
        {
            m_TcpCom = comm;
            m_graitem = graItem;
            m_FlashCache = FlashCacheManager.GetFlashCacheManager(m_TcpCom);
            // The four payload items go in this order: save mode, plan manager class ID, a flag,
            // and the top-level server number.
            UiMessageBag mssgBag = new UiMessageBag(UiMessageType.SendGetObjectsPermitClass,
                                                    comm.TopLevelServerNO, MsgProperty.Default, false);
            mssgBag.MessageData.Add(UiObjectSaveMode.AllSaveMode);
            mssgBag.MessageData.Add(UiClassID.CLASS_UI_PLAN_MANAGER);
            mssgBag.MessageData.Add(false);
            mssgBag.MessageData.Add(comm.TopLevelServerNO.Value);

            // The callback runs when the reply arrives and expects the object list at index 6. A
            // null reply, a reply with six or fewer items, an empty list, or a first entry that is
            // not a UiPlanManager leaves m_PlanManager as it was.
            comm.SendMessageBag(mssgBag, new SendBagCallback((com, responMsg, requestMsg) =>
            {
                if (responMsg != null)
                {
                    if (responMsg.MessageData.Count > 6)
                    {
                    
                        var lstNameObject = responMsg.MessageData[6] as List<UiNameObject>;
                        if (lstNameObject != null && lstNameObject.Count > 0)
                        {
                            var planManager = lstNameObject[0] as UiPlanManager;
                            if (planManager != null)
                            {
                                m_PlanManager = planManager;
                            }
                        }
                    }
                }
            }));
        }

        public string NameObjectDescription
        {
            get { return (string)GetValue(NameObjectDescriptionProperty); }
            set { SetValue(NameObjectDescriptionProperty, value); }
        }

        public string NameObjectFullPath
        {
            get { return (string) GetValue(NameObjectFullPathProperty); }
            set { SetValue(NameObjectFullPathProperty, value); }
        }

        /// <summary>
        /// 帮助按钮是否可见
        /// </summary>
        public Visibility HelpButtonVisibility
        {
            get { return (Visibility)GetValue(HelpButtonVisibilityProperty); }
            set { SetValue(HelpButtonVisibilityProperty, value); }
        }
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {

            if (m_popup != null)
            {
                // Moves the popup left by half the control's width, so the panel spreads to both
                // sides of its start point; a width of 300 gives an offset of -150.
                m_popup.HorizontalOffset = sizeInfo.NewSize.Width / 2 * -1;
            }
        }

        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            // Packs the class ID into the high 32 bits and the child ID into the low bits. Class 5
            // with ID 7 gives 5 × 4294967296 + 7 = 21474836487. Both keys computed here are the
            // same value.
            var keylong = ((long)m_graitem.Value.ChildClassID << 32) + m_graitem.Value.ChildID;
            long mapkeylong = ((long)m_graitem.Value.ChildClassID << 32) + m_graitem.Value.ChildID;
            Dictionary<long, Dictionary<int, int>> dicFirst;
            if (m_PlanManager != null)
            {
                // DicObjectPlanFile wins whenever it has an entry for this server.
                // DicNewObjectPlanFile is consulted only when it has none, even if ShowDetail then
                // finds nothing in the first table.
                if (m_PlanManager.DicObjectPlanFile.TryGetValue(m_TcpCom.TopLevelServerNO.Value, out dicFirst))
                {
                    ShowDetail(mapkeylong, dicFirst);
                }
                else if (m_PlanManager.DicNewObjectPlanFile.TryGetValue(m_TcpCom.TopLevelServerNO.Value, out dicFirst))
                {
                    ShowDetail(keylong, dicFirst);
                }
            }
            
            int objectid;
            // Runs whatever ShowDetail returned, so a match here by attribute ID shows a second
            // player after the first.
            if (m_PlanManager != null && m_PlanManager.DicAlarmPlanFile.TryGetValue(m_graitem.Value.AttributeID, out objectid))
            {
                // The callback gets a local file path and the picture object, whose full name
                // becomes the player's header.
                m_FlashCache.GetNameObjectFileByte(
          new UiObjectIdentity(UiClassID.CLASS_UI_PIC_ALARM,
                               objectid),
          new System.Action<string, UiNameObject
              >((filpath, obj) =>
                  {
                      
                      var flashPlay = new FlashPlayer(filpath);
                      flashPlay.Header = obj.FullName;
                      flashPlay.ShowDialog();
                      flashPlay.Play();
                  }));
            }

        }
        /// <summary>
        /// Returns true once a picture request is issued. It returns false when neither the item's
        /// key nor any ancestor gives a table containing the attribute ID.
        /// </summary>
        private bool ShowDetail(long keylong, Dictionary<long, Dictionary<int, int>> dicFirst)
        {
            Dictionary<int, int> dicSecond = null;
            if (dicFirst != null)
            {
                dicFirst.TryGetValue(keylong, out dicSecond);
            }
            // Fallback path. The same object can appear under several tree nodes, so the parent
            // chain of every occurrence is searched.
            if (dicSecond == null && dicFirst != null)
            {

                var lsttike = FrameworkWindowHolder.FrameworkWindow.ServerManager.TreeData.GetNodes(m_TcpCom.TopLevelServerNodeID, (UiClassID)m_graitem.Value.ChildClassID, m_graitem.Value.ChildID);
                if (lsttike != null)
                {
                    bool alarmflag = false;//告警
                    foreach (var child in lsttike)
                    {
                        var pNode = child.ParentNode;
                        if (pNode != null)
                        {
                            if (!alarmflag)
                            {
                                Dictionary<int, int> tempdic = null;
                                // getParentAlarm climbs from pNode until a node's key is in
                                // dicFirst. Because pNode is passed by ref, afterwards it is the
                                // matching node or the topmost node reached, and that node's class
                                // decides priority below.
                                getParentAlarm(dicFirst, ref tempdic, ref pNode);
                                // A match on a defence-part ancestor is taken at once, and
                                // alarmflag then stops any choosing for the remaining occurrences.
                                if (UiNameObject.IsDerivedFrom(pNode.ObjectInfo.ObjectClassId, UiClassID.CLASS_UI_DEFENCE_PART) && tempdic != null)
                                {
                                    dicSecond = tempdic;
                                    alarmflag = true;
                                    continue;
                                }//设备区的权限要先于局站
                                else if (dicSecond == null || UiNameObject.IsDerivedFrom(pNode.ObjectInfo.ObjectClassId, UiClassID.CLASS_UI_WORK_STATION))
                                {
                                    if (tempdic != null)
                                    {
                                        dicSecond = tempdic;
                                    }
                                    
                                }
                            }
                            

                        }
                    }
                }
            }
            int objectid;
            // The item's attribute ID is looked up in the chosen table to get the alarm picture's
            // object ID. The popup closes only after the player has been shown.
            if (dicSecond != null && dicSecond.TryGetValue(m_graitem.Value.AttributeID, out objectid))
            {
                m_FlashCache.GetNameObjectFileByte(
         new UiObjectIdentity(UiClassID.CLASS_UI_PIC_ALARM,
                              objectid),
         new System.Action<string, UiNameObject
             >((filpath, obj) =>
                 {

                     var flashPlay = new FlashPlayer(filpath);
                     flashPlay.Header = obj.FullName;
                     flashPlay.ShowDialog();
                     flashPlay.Play();
                     m_popup.IsOpen = false;
                 }));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Climbs one parent per recursive call. Each lookup overwrites dicSecond, so a miss leaves
        /// it null and the climb goes on until a hit or a node with no parent. dicFirst must be
        /// non-null, which ShowDetail checks before calling.
        /// </summary>
        private void getParentAlarm(Dictionary<long, Dictionary<int, int>> dicFirst, ref Dictionary<int, int> dicSecond, ref UiTreeDataNode tempDataNode)
        {

            if (tempDataNode == null)
            {
                return;
            }
            if (tempDataNode != null)
            {
                // Uses the same key layout as btnHelp_Click: class ID in the high 32 bits, object
                // ID in the low bits.
                long keylong = ((long)tempDataNode.ObjectInfo.ObjectClassId << 32) + tempDataNode.ObjectInfo.Id;
                dicFirst.TryGetValue(keylong, out dicSecond);
            }
            if (dicSecond == null && tempDataNode != null && tempDataNode.ParentNode != null)
            {
                tempDataNode = tempDataNode.ParentNode;
                getParentAlarm(dicFirst, ref dicSecond, ref tempDataNode);
            }
        }


    }
}
