/*
 * Lets the user pick or draw the person area tied to a main person area on the dialog's own
 * canvas, then hands the result back to the area the dialog was opened for. The constructor only
 * stores that original. When the dialog loads, the original is serialized and read back into a
 * fresh MapMainPersonArea on the canvas, so edits happen on that copy. Mouse down and mouse up
 * together attach a MapPersonArea hit on the canvas to the copy, and deleting an item detaches it.
 * The settings and default-person buttons edit the attached area in place, and only Save moves
 * that area onto the original.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using VCom.Windows;
using WelneTro.MapCtrl;
using System.Windows.Input;
using System.IO;
using WelneTro.Utility.MultiLanguage;

namespace SyvoRo.MapControl
{
    /// <summary>
    /// EditMainMapPerson.xaml 的交互逻辑
    /// </summary>
    public partial class EditMainMapPerson : BasePopupDialog
    {
        #region 依赖属性
        //绘制区域样式
        private static DependencyProperty MapPersonAreaProperty = DependencyProperty.Register("MapPersonArea",
                                                                                            typeof(Uri),
                                                                                            typeof(EditMainMapPerson),
                                                                                            new PropertyMetadata(new Uri(@"pack://siteoforigin:,,,/Images/EditeImageIcon/rectangle.ico")));
        //设置区域样式
        private static DependencyProperty SetParmentProperty = DependencyProperty.Register("SetParment",
                                                                                          typeof(Uri),
                                                                                          typeof(EditMainMapPerson),
                                                                                          new PropertyMetadata(new Uri(@"pack://siteoforigin:,,,/Images/EditeImageIcon/SetParmentImage.png")));
        //设置样式
        private static DependencyProperty ItemImageProperty = DependencyProperty.Register("ItemImage",
                                                                                          typeof(Uri),
                                                                                          typeof(EditMainMapPerson),
                                                                                          new PropertyMetadata(new Uri(@"pack://siteoforigin:,,,/Images/EditeImageIcon/item.png")));

        #endregion


        /// <summary>
        /// The area passed in; its person area is replaced only by Save, and its IsChange flag is
        /// set from the settings window.
        /// </summary>
        private MapMainPersonArea m_oldMapMainPersonArea = null;
        /// <summary>
        /// Copy built in the Loaded handler from the original's serialized data and shown on the
        /// dialog canvas; it is null until then, and the mouse handlers, Save and the delete
        /// handler all expect it to be set.
        /// </summary>
        private MapMainPersonArea m_newMapMainPersonArea = null;

        /// <summary>
        /// 默认构造函数
        /// </summary>
        /// <param name="mapPersonItemArea"></param>
        public EditMainMapPerson(MapMainPersonArea mapPersonItemArea)
        {
            InitializeComponent();
            this.m_oldMapMainPersonArea = mapPersonItemArea;
            this.Loaded += new RoutedEventHandler(EditMainMapPerson_Loaded);
            this.PreviewMouseDown += new MouseButtonEventHandler(EditMainMapPerson_PreviewMouseDown);
            this.MouseUp += new MouseButtonEventHandler(EditMainMapPerson_MouseUp);
            this.Unloaded += new RoutedEventHandler(EditMainMapPerson_Unloaded);
		 }

		private void EditMainMapPerson_Unloaded(object sender, RoutedEventArgs e)
		{
			// Removes the copy and its person area from the canvas when the dialog goes away; only
			// those were added to this canvas here.
			this.panelControl.MapControl.UiMapCanvas.Children.Clear();
		}


        /// <summary>
        /// 鼠标按下事件
        /// </summary>
        private void EditMainMapPerson_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // With no person area attached yet, any press sets a background image on the canvas;
            // once one is attached, only a press on that same area does.
            if (this.m_newMapMainPersonArea.PersonArea == null)
            {
                this.panelControl.MapControl.UiMapCanvas.BackImage = new MapItemImage(this.panelControl.MapControl.UiMapCanvas);
            }
            else
            {
                if (this.panelControl.MapControl.UiMapCanvas.HitItem != null
                    && this.panelControl.MapControl.UiMapCanvas.HitItem == this.m_newMapMainPersonArea.PersonArea)
                {
                    this.panelControl.MapControl.UiMapCanvas.BackImage = new MapItemImage(this.panelControl.MapControl.UiMapCanvas);
                }
            }
        }

        /// <summary>
        /// 鼠标抬起事件
        /// </summary>
        private void EditMainMapPerson_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Clears the image set on mouse down before deciding what the release means.
            this.panelControl.MapControl.UiMapCanvas.BackImage = null;
            if (this.m_newMapMainPersonArea.PersonArea == null)
            {
                // HitItem is whatever the canvas reports under the pointer; anything that is not a
                // MapPersonArea, or null, leaves the copy without a person area.
                MapPersonArea personAreaItem = this.panelControl.MapControl.UiMapCanvas.HitItem as MapPersonArea;
                if (personAreaItem != null)
                {
                    // Links both ways: the new area names the copy as its main parent, the copy
                    // holds the area, and the area is made editable.
                    personAreaItem.MainParent = this.m_newMapMainPersonArea;
                    this.m_newMapMainPersonArea.PersonArea = personAreaItem;
                    personAreaItem.IsCanEdit = true;
                }
            }
            else
            {
                // An area that is already attached is simply made editable again after any
                // release.
                this.m_newMapMainPersonArea.PersonArea.IsCanEdit = true;
            }
            // HitItem is cleared after every release, so both mouse handlers only see an item the
            // canvas reports after this point.
            this.panelControl.MapControl.UiMapCanvas.HitItem = null;
        }

        /// <summary>
        /// 加载完成回调函数
        /// </summary>
        private void EditMainMapPerson_Loaded(object sender, RoutedEventArgs e)
        {
            if (m_oldMapMainPersonArea != null)
            {
                // Copy by round trip: SaveData writes the original into the stream, and those
                // bytes are parsed back into a new object below.
                MemoryStream ms = new MemoryStream();
                this.m_oldMapMainPersonArea.SaveData(sender, ms);
                byte[] byteLong = ms.ToArray();

                // The stream starts with an 8-byte Int64 length in machine byte order; for a
                // prefix of 300, the 300 bytes from offset 8 form the payload. If the prefix is
                // larger than what follows, Array.Copy throws.
                long length = BitConverter.ToInt64(byteLong, 0);
                byte[] str = new byte[length];
                Array.Copy(byteLong, 8, str, 0, str.Length);


                // The copy is created on the dialog's canvas so that it and its person area are
                // drawn there.
                this.m_newMapMainPersonArea = new MapMainPersonArea(this.panelControl.MapControl.UiMapCanvas);
                this.m_newMapMainPersonArea.LoadData(str, false);
                this.panelControl.MapControl.UiMapCanvas.Children.Add(this.m_newMapMainPersonArea);
                this.m_newMapMainPersonArea.ReDraw();

                // The person area is a separate canvas child, so it is added and redrawn on its
                // own after the main area.
                if (this.m_newMapMainPersonArea.PersonArea != null)
                {
                    this.panelControl.MapControl.UiMapCanvas.Children.Add(this.m_newMapMainPersonArea.PersonArea);
                    this.m_newMapMainPersonArea.PersonArea.ReDraw();
                }

                // Panel and canvas take the copy's size so the canvas matches the area being
                // edited.
                this.panelControl.Width = this.m_newMapMainPersonArea.Width;
                this.panelControl.Height = this.m_newMapMainPersonArea.Height;
                this.panelControl.MapControl.UiMapCanvas.Width = this.m_newMapMainPersonArea.Width;
                this.panelControl.MapControl.UiMapCanvas.Height = this.m_newMapMainPersonArea.Height;

            }

            // Any item deleted on this canvas triggers the handler below, whichever item it is.
            this.panelControl.MapControl.UiMapCanvas.DeleteingItem += new Action<GraphicItem>(MapCanvasControl_DeleteingItem);
        }

        /// <summary>
        /// 删除图元事件
        /// </summary>
        private void MapCanvasControl_DeleteingItem(GraphicItem obj)
        {
            // The deleted item is not compared with anything, so deleting any item detaches the
            // person area from the copy; a later mouse up can then attach a new one.
            this.m_newMapMainPersonArea.PersonArea = null;
        }

        /// <summary>
        /// 保存按钮响应函数
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Save needs an attached person area and a default person item on it; if either is
            // missing, a localized message is shown and the dialog stays open.
            if (this.m_newMapMainPersonArea.PersonArea == null)
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("EditMainMapPerson.AreaPerson", this));
                return;
            }

            if (this.m_newMapMainPersonArea.PersonArea.DefaultPersonItem == null)
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("EditMainMapPerson.ShowItemError", this));
                return;
            }

            // The same MapPersonArea object moves onto the original, and its MainParent, which
            // points at the copy when it was attached on mouse up, is pointed back at the
            // original.
            this.m_oldMapMainPersonArea.PersonArea = this.m_newMapMainPersonArea.PersonArea;
            this.m_oldMapMainPersonArea.PersonArea.MainParent = this.m_oldMapMainPersonArea;
            this.DialogResult = VCom.Windows.DialogResult.OK;
        }


        /// <summary>
        /// 关闭按钮响应函数
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = VCom.Windows.DialogResult.Cancel;
        }


        /// <summary>
        /// 绘制监测区域
        /// </summary>
        private void OnDrawPersonArea_Click(object sender, RoutedEventArgs e)
        {
            this.panelControl.MapControl.UiMapCanvas.UseDrawMethods(ShowModel.DrwaPersonArea);
        }

        /// <summary>
        /// 设置监测区域显示属性
        /// </summary>
        private void btnSet_Click(object sender, RoutedEventArgs e)
        {
            if (this.m_newMapMainPersonArea != null && this.m_newMapMainPersonArea.PersonArea != null)
            {
                // The settings window edits the copy's person area directly, and Save hands that
                // same object to the original; OK here only marks the original as changed.
                SetMapPersonItemWin personitemwin = new SetMapPersonItemWin(this.m_newMapMainPersonArea.PersonArea);
                personitemwin.ShowDialog((obj, even) =>
                {
                    if (personitemwin.DialogResult == VCom.Windows.DialogResult.OK)
                    {
                        this.m_oldMapMainPersonArea.IsChange = true;
                    }
                }, false, false);
            }
        }

        /// <summary>
        /// 编辑监测区域默认人员图元
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (this.m_newMapMainPersonArea == null)
            {
                return;
            }

            MapPersonArea personareitem = this.m_newMapMainPersonArea.PersonArea;
            if (personareitem == null)
            {
                return;
            }

            // On OK the chosen person item becomes the area's default, which Save requires before
            // it will accept the dialog.
            EditMapPersonItemWin editpesonwin = new EditMapPersonItemWin(personareitem);
            editpesonwin.ShowDialog((obj, even) =>
            {
                if (editpesonwin.DialogResult == VCom.Windows.DialogResult.OK)
                {
                    personareitem.DefaultPersonItem = editpesonwin.Personitem;
                    personareitem.IsChange = true;
                }
            }, false, false);
        }
    }
}
