/*
 * A popup dialog that lists the custom map-cell file objects held by the top-level server of a TCP
 * connection and lets the user add, edit, delete or pick one. The constructor binds the grid to an
 * observable collection and calls ReloadMapCell, which refills it from a server reply. Add and
 * Edit open EditMapCellDetail and reload when it closes with OK. Delete asks for confirmation,
 * then removes the selected rows one request at a time through RecursionDelectObject, which
 * reloads after the last one. Ok stores the chosen row so that DataBytes and ObjectKey can be read
 * once the dialog has closed.
 */
using SyvoRo.Data;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Collections.ObjectModel;
using WelneTro.UiMessage;
using WelneTro.Utility.MultiLanguage;
using WelneTro.UiObject;
using WelneTro;

namespace SyvoRo.MapControl
{
   public partial class ManageServerMapCell:VCom.Windows.BasePopupDialog
    {
       /// <summary>
       /// Passes straight through to the grid; when multiple rows can be selected, Delete works on
       /// all of them, while Edit is enabled only when exactly one row is selected.
       /// </summary>
       public System.Windows.Controls.DataGridSelectionMode SelectionMode
       {
           get { return DataMapCells.SelectionMode; }
           set { DataMapCells.SelectionMode = value; }
       }

       public System.Windows.Visibility OkVisibility
       {
           get{ return btnOk.Visibility; }
           set { btnOk.Visibility = value; }
       }

       /// <summary>
       /// Stays null until btnOk_Click has stored a selected row, because nothing else assigns
       /// m_SelectedItem.
       /// </summary>
       public byte[] DataBytes
       {
           get
           {
               if (m_SelectedItem == null) { return null; }
               return m_SelectedItem.Datas;
           }
       }

       /// <summary>
       /// Returns the default key when no row was confirmed with Ok.
       /// </summary>
       public UiMJobjectKey ObjectKey
       {
           get
           {
               if (m_SelectedItem == null) { return default(UiMJobjectKey); }
               return m_SelectedItem.ObjectKey;
           }
       }

       private readonly WelneTro.UiMessage.UiServerTcpCommunication m_TcpCom;

       /// <summary>
       /// Bound as the grid's ItemsSource, so clearing or adding here updates the grid directly.
       /// </summary>
       private readonly ObservableCollection<UiMapCustomCellFileObjectView> m_MapCellViews;

       private UiMapCustomCellFileObjectView m_SelectedItem;

       public ManageServerMapCell(WelneTro.UiMessage.UiServerTcpCommunication tcpCom)
        {
            m_TcpCom = tcpCom;
            m_MapCellViews = new ObservableCollection<UiMapCustomCellFileObjectView>();

            // Must run before any named control such as DataMapCells or btnOk is touched, since
            // they are created here.
            InitializeComponent();

            this.Header = MultiLanguageHelper.GetMultiLanguage("ManageServerMapCell.ManagerSimpleCell",this);

            this.DataMapCells.ItemsSource = m_MapCellViews;

            // Both start disabled because no row is selected yet; DataMapCell_SelectedCellsChanged
            // turns them on.
            this.btnDelete.IsEnabled = false;
            this.btnEdit.IsEnabled = false;
            this.DataMapCells.SelectedCellsChanged += new SelectedCellsChangedEventHandler(DataMapCell_SelectedCellsChanged);

            ReloadMapCell();
        }

        /// <summary>
        /// Clears the grid, sends a service request for map-cell file objects, and then fetches
        /// each listed object in full before adding it as a row. Rows arrive asynchronously, so
        /// each one's No is Count + 1 at the moment it is added; three results arriving in turn get
        /// numbers 1, 2 and 3 in arrival order.
        /// </summary>
        void ReloadMapCell()
        {
            m_MapCellViews.Clear();

            UiMessageBag msg = new UiMessageBag(UiMessageClassEnum.Service, m_TcpCom.TopLevelServerNO);

            msg.MessageData.Add(UiObjectSaveMode.SaveObject);//保存模式0,只包含基本信息 ,1.保存完整信息(派生类型
            msg.MessageData.Add(UiClassID.MapCustomCell_FileObject);//对象类型,
            msg.MessageData.Add(false);
            msg.MessageData.Add(m_TcpCom.TopLevelServerNO.Value);

            m_TcpCom.SendMessageBag(msg, (m_com, responMsg, requestMsg) =>
            {
                // On a missing reply or a failure code the grid stays empty; the error text is
                // shown only when a reply exists to read the code from.
                if (responMsg == null || WelneTro.MessageCommonStruct.ResultCodeEnumJudgeHelper.IsFailed(responMsg.Head.ErrorCode))
                {
                    if (responMsg != null)
                    {
                        VCom.Windows.UiMessageBox.ShowDialog(Services.GetText(responMsg.Head.ErrorCode));
                    }
                    return;
                }

                // The object list is read from slot 6 only when the reply has more than six
                // entries; otherwise nothing is added.
                if (responMsg.MessageData.Count > 6)
                {
                    List<WelneTro.UiObject.UiNameObject> lstNameObject = responMsg.MessageData[6] as List<WelneTro.UiObject.UiNameObject>;

                    if (lstNameObject == null) { return; }
                    foreach(WelneTro.UiObject.UiMapCustomCellFileObject item in lstNameObject.OfType<WelneTro.UiObject.UiMapCustomCellFileObject>())
                    {
                        if (item != null)
                        {
                            UiNameObjectInfoManager.GetNameObjectInfoManager()
                                .GetNameObject<UiMapCustomCellFileObject>(m_com, m_com.TopLevelServerNO,
                                item.ObjectClassId, item.Id,(objectdata)=>
                                {
                                    if(objectdata!=null)
                                    {
                                       m_MapCellViews.Add(new UiMapCustomCellFileObjectView(objectdata)
                                       {
                                            No = m_MapCellViews.Count + 1
                                       });
                                    }
                                });
                        }
                    }
                }
            });
        }

        //递归删除选中的对象，逐个删除后重新加载
        void RecursionDelectObject(UiMapCustomCellFileObjectView[] data,int index)
        {
            // Deletes run one at a time: each request's callback calls this again with the next
            // index. With three rows, calls go 0, 1, 2, and at index 3 the length check fails and
            // the grid is reloaded.
            if (data.Length>index)
            {
                WelneTro.UiObject.UiNameObject cellObject = data[index].CustomCell;

                // Advanced before sending so that both the callback and the skip branch continue
                // with the next row.
                index++;
                if (cellObject != null)
                {
                    UiMessageBag msg =
                        new UiMessageBag(UiMessageClassEnum.DBOperation, m_TcpCom.TopLevelServerNO);

                    msg.MessageData.Add(new WelneTro.MessageCommonStruct.UiObjectIdentity(cellObject.ObjectClassId, cellObject.Id));

                    m_TcpCom.SendMessageBag(msg, (m_com, responseMsg, requestMsg) =>
                    {
                        // Only a reply carrying a failure code stops the chain, showing its text
                        // and skipping the reload; a null reply carries on to the next row.
                        if (responseMsg != null && WelneTro.MessageCommonStruct.ResultCodeEnumJudgeHelper.IsFailed(responseMsg.Head.ErrorCode))
                        {
                            VCom.Windows.UiMessageBox.ShowDialog(Services.GetText(responseMsg.Head.ErrorCode));
                            return;
                        }
                        RecursionDelectObject(data,index);
                    });


                }
                else
                {
                    // A row without a CustomCell sends no request and moves straight on.
                    RecursionDelectObject(data, index);
                }
            }
            else
            {
                ReloadMapCell();
            }
        }

        void DataMapCell_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            if (this.DataMapCells.SelectedItems.Count == 0)
            {
                this.btnDelete.IsEnabled = false;
                this.btnEdit.IsEnabled = false;
            }
            else
            {
                // Edit works on a single object, so it needs exactly one selected row; Delete
                // accepts any non-zero count.
                this.btnEdit.IsEnabled = this.DataMapCells.SelectedItems.Count == 1;
                this.btnDelete.IsEnabled = true;
            }
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            EditMapCellDetail cellDetail = new EditMapCellDetail(m_TcpCom);

            // The callback runs when the detail dialog closes; the list is reloaded only if it
            // closed with OK.
            cellDetail.ShowDialog((obj, even) =>
            {
                if (cellDetail.DialogResult == VCom.Windows.DialogResult.OK)
                {
                    this.ReloadMapCell();
                }
            }, false);
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            // SelectedItem gives the first selected row; the null check covers a row that is not a
            // map-cell view.
            UiMapCustomCellFileObjectView selectItem = this.DataMapCells.SelectedItem as UiMapCustomCellFileObjectView;
            if(selectItem==null)
            {
                VCom.Windows.UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("ManageServerMapCell.SelectEditObjectError", this));
                return;
            }
            WelneTro.UiObject.UiMapCustomCellFileObject cellObj = selectItem.CustomCell;
            EditMapCellDetail editDetail = new EditMapCellDetail(cellObj,m_TcpCom);
            editDetail.ShowDialog((obj, even) =>
            {
                if (editDetail.DialogResult == VCom.Windows.DialogResult.OK)
                {
                    this.ReloadMapCell();
                }
            }, false);
        }

        private  void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            //删除对象
            VCom.Windows.UiMessageBox.OKAndCanelEvenTreatment btnTreatment = null;

            {
                // Copied into an array so that the deletion chain keeps its own list even after
                // ReloadMapCell clears the grid.
                var deleteItems = this.DataMapCells.SelectedItems.OfType<UiMapCustomCellFileObjectView>().ToArray();

                if (deleteItems.Length > 0)
                {
                    VCom.Windows.UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("ManageServerMapCell.IsDelete",this), 
                        MultiLanguageHelper.GetMultiLanguage("Common.MsgBoxTitle.Tip"),
                        VCom.Windows.UiMessageButtons.OKCancel,
                        btnTreatment ?? (btnTreatment = (dialog) =>
                        {
                            // Any answer other than OK leaves every row untouched.
                            if (dialog == VCom.Windows.DialogResult.OK)
                            {
                                //递归删除数据
                                RecursionDelectObject(deleteItems,0);
                            }
                        }));
                }
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // The stored row is what DataBytes and ObjectKey return; DialogResult is set to OK
            // only after a row has been chosen.
            m_SelectedItem = this.DataMapCells.SelectedItem as UiMapCustomCellFileObjectView;
            if (m_SelectedItem == null)
            {
                VCom.Windows.UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("ManageServerMapCell.SelectedOneItem",this));
                return;
            }
            this.DialogResult = VCom.Windows.DialogResult.OK;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Closes without setting DialogResult or changing m_SelectedItem.
            this.Close();
        }
    }
}
