/*
 * Hosts a popup editor for the default person item of a MapPersonArea. The item's background sits
 * at the canvas's first child, and labelled text cells sit on top of it. On load the existing item
 * and its text cells are shown. The image button swaps in a new item built from a file but keeps
 * the text cells. In draw-cell mode, clicks create or edit text cells bound to properties. Every
 * step works on m_personitem, which may be replaced at any time, and Save writes the current
 * instance back to the area.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using VCom.Windows;
using WelneTro.MapCtrl;
using System.Windows.Input;
using VCom.Windows.SystemDialogControl;
using System.IO;
using WelneTro.Utility.MultiLanguage;

namespace SyvoRo.MapControl
{
    /// <summary>
    /// EditMapPersonItemWin.xaml 的交互逻辑
    /// </summary>
    public partial class EditMapPersonItemWin : BasePopupDialog
    {
        /// <summary>
        /// 需要编辑的人
        /// </summary>
        private MapPersonItem m_personitem;
        /// <summary>
        /// 需要编辑的人员所在的区域
        /// </summary>
        private MapPersonArea m_personarea;
       
        /// <summary>
        /// 文本的图标
        /// </summary>
        private static DependencyProperty TextCellProperty = DependencyProperty.Register("TextCell",
                                                                                       typeof(Uri),
                                                                                       typeof(EditMapPersonItemWin),
      new PropertyMetadata(new Uri(@"pack://siteoforigin:,,,/Images/EditeImageIcon/Text.png")));
        /// <summary>
        /// 背景图片的图表
        /// </summary>
        private static DependencyProperty BackGroundImageProperty = DependencyProperty.Register("BackGroundImage",
                                                                                                typeof(Uri),
                                                                                                typeof(EditMapPersonItemWin),
      new PropertyMetadata(new Uri(@"pack://siteoforigin:,,,/Images/EditeImageIcon/BackGround.png")));

        /// <summary>
        /// Chains to the parameterless constructor first, so the controls and handlers exist before
        /// the area and its current default item are stored; the Loaded handler later draws
        /// whatever m_personitem holds.
        /// </summary>
        public EditMapPersonItemWin(MapPersonArea personarea)
            : this()
        {
            m_personitem = personarea.DefaultPersonItem;
            m_personarea = personarea;
        }
        /// <summary>
        /// Used alone, this leaves m_personitem null until an image is loaded and m_personarea
        /// null; Save writes into m_personarea, which only the area constructor sets.
        /// </summary>
        public EditMapPersonItemWin()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(EditMapPersonItemWin_Loaded);
            this.Unloaded += new RoutedEventHandler(EditMapPersonItemWin_Unloaded);
            // Canvas clicks go to MapCanvasControl_MouseDown, which acts only once draw-cell mode
            // is on.
            this.panelControl.MapControl.UiMapCanvas.MouseDown += new MouseButtonEventHandler(MapCanvasControl_MouseDown);
        }

        void EditMapPersonItemWin_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removing every child on unload detaches the person item and its text cells from this
            // canvas, so the same elements can be given another parent later.
            panelControl.MapControl.UiMapCanvas.Children.Clear();
        }
       
        /// <summary>
        /// 当界面加载完是重画人员图标和文本
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void EditMapPersonItemWin_Loaded(object sender, RoutedEventArgs e)
        {

            if (m_personitem != null)
            {
                // Rebuilds the image from the stored bytes before ReDraw, and the canvas takes the
                // item's Width and Height so the drawing area matches the background.
                m_personitem.BytesToImage(m_personitem.BackGroundImageBytes);
                panelControl.MapControl.UiMapCanvas.Width = m_personitem.Width;
                panelControl.MapControl.UiMapCanvas.Height = m_personitem.Height;
                // The item is added first, so it is child 0, the slot OnClickLoadBkImage replaces;
                // text cells are added after it and stay on top.
                panelControl.MapControl.UiMapCanvas.Children.Add(m_personitem);
                m_personitem.ReDraw();
                foreach (KeyValuePair<string, MapCustomizeText> item in m_personitem.DicPropTextCell)
                {
                    panelControl.MapControl.UiMapCanvas.Children.Add(item.Value);
                }
            }

        }

        #region public property

        /// <summary>
        /// Returns the current instance, which is a new object after each image load.
        /// </summary>
        public MapPersonItem Personitem
        {
            get
            {
                return m_personitem;
            }
        }
        #endregion
        #region private method
        void MapCanvasControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // OnDrawText_Click switches the canvas into DrawCell mode; in any other mode clicks
            // are ignored here.
            if (panelControl.MapControl.UiMapCanvas.Model == ShowModel.DrawCell)
            {
                // With no background item there is nothing to attach a text to, so the user is
                // asked to select a background first.
                if (m_personitem == null)
                {
                    UiMessageBox.ShowDialog("请选择背景", null);
                    return;
                }
                // Position and click count are captured now because the dialog callback runs
                // later.
                Point mpoint = e.GetPosition(panelControl.MapControl.UiMapCanvas);
                int clickNum = e.ClickCount;
                // A left press on the background item creates a new text cell; ClickCount is not
                // checked here, so a double click on the background also lands in this branch
                // rather than the edit branch.
                if (e.LeftButton == MouseButtonState.Pressed && panelControl.MapControl.UiMapCanvas.HitItem is MapPersonItem)
                {
                    MapCustomizeText custText = new MapCustomizeText(panelControl.MapControl.UiMapCanvas);
                    MapPersonItemTextWin textwin = new MapPersonItemTextWin(custText);
                    custText.MapParent = m_personitem;
                    textwin.Header = "创建标签控件";
                    // The callback runs when the dialog closes; nothing changes unless it closed
                    // with OK.
                    textwin.ShowDialog(delegate(object obj, UiWindowStateChangedEventArgs args)
                    {
                        if (textwin.DialogResult == DialogResult.OK)
                        {
                            if (custText.Text != null)
                            {
                                custText.IsChange=true;
                                custText.IsCanEdit = true;
                                // Only a text not yet on the canvas is given an index, key and
                                // caption and bound to the chosen property.
                                if (!panelControl.MapControl.UiMapCanvas.Children.Contains(custText))
                                {
                                    custText.IndexID=0;
                                    custText.Key = default(GraphicItem).GetStringKey();
                                    custText.Text=(textwin.SelectProObject.ProName);
                                    custText.ReDraw();
                                    // AddPropTextCell keys the cell by the property's binding
                                    // name; false means that name already has a cell, and the text
                                    // is then not added to the canvas.
                                    bool blag = m_personitem.AddPropTextCell(textwin.SelectProObject.BindingProName, custText);
                                    if (blag)
                                    {

                                        panelControl.MapControl.UiMapCanvas.Children.Add(custText);
                                    }
                                    else
                                    {
                                        UiMessageBox.ShowDialog("该属性已被绑定", null);
                                    }
                                }
                                // Runs for both outcomes, placing the text at the captured click
                                // point.
                                custText.SetPoint(mpoint, true);
                            }
                        }
                    });
                    return;
                }
                // A left double click on an existing item edits it; anything other than a
                // MapCustomizeText is ignored.
                if (panelControl.MapControl.UiMapCanvas.HitItem != null && e.LeftButton == MouseButtonState.Pressed && clickNum == 2)
                {
                    #region 编辑文本
                    MapCustomizeText editText = panelControl.MapControl.UiMapCanvas.HitItem as MapCustomizeText;
                    if (editText == null)
                    {
                        return;
                    }
                    MapPersonItemTextWin textwin = new MapPersonItemTextWin(editText);
                    textwin.Header = "修改标签控件";
                    textwin.ShowDialog(delegate(object obj, UiWindowStateChangedEventArgs args)
                    {

                        if (textwin.DialogResult == DialogResult.OK)
                        {
                            // Rebinds the cell to the property now chosen, then refreshes its key
                            // and caption and redraws.
                            m_personitem.ChanagePropTextCell(textwin.SelectProObject.BindingProName, editText);
                            editText.Key = default(GraphicItem).GetStringKey();
                            editText.Text=(textwin.SelectProObject.ProName);

                            editText.ReDraw();



                            editText.IsChange = true;
                            editText.IsCanEdit = true;
                        }
                    });
                    #endregion
                    
                }
            }
        }
        #endregion

        private void OnClickLoadBkImage(object sender, RoutedEventArgs e)
        {
            UiOpenFileDialog ofd = new UiOpenFileDialog();
            // The filter is the localized label followed by the extension patterns, used both as
            // the visible description and as the match pattern.
            ofd.Filter = MultiLanguageHelper.GetMultiLanguage("EditeMapControl.ImageFile", this) + "(*.bmp;*.gif;*.jpg;*.png;*.wmf)|*.bmp;*.gif;*.jpg;*.png;*.wmf";
            ofd.PreviewImageVisibility = Visibility.Visible;
            ofd.PreviewImageAreaWidth = 250;
            ofd.ShowDialog(delegate(object obj, UiWindowStateChangedEventArgs even)
            {
                if (ofd.DialogResult == DialogResult.OK)
                {
                    // Reads the whole file; the bytes become the new item's background.
                    byte[] bits = File.ReadAllBytes(ofd.FileName);
                    // The previous item's text cells are carried over by copying each entry into
                    // the new item's dictionary, so property bindings survive a background change.
                    Dictionary<string, MapCustomizeText> dicTxt = null;
                    if (m_personitem != null)
                    {
                        dicTxt = m_personitem.DicPropTextCell;
                    }
                    // A fresh item replaces the old one rather than updating it.
                    m_personitem = new MapPersonItem(panelControl.MapControl.UiMapCanvas);
                    m_personitem.BackGroundImageBytes = bits;
                    if (dicTxt != null)
                    {
                        foreach (KeyValuePair<string, MapCustomizeText> item in dicTxt)
                        {
                            m_personitem.DicPropTextCell.Add(item.Key, item.Value);
                        }
                    }
                    // Child 0 holds the background item, since both Loaded and this method put it
                    // there.
                    if (panelControl.MapControl.UiMapCanvas.Children.Count > 0)
                    {
                        panelControl.MapControl.UiMapCanvas.Children.RemoveAt(0);//移除上一个背景图片
                    }
                    // Inserting at index 0 keeps the background under the text cells.
                    panelControl.MapControl.UiMapCanvas.Children.Insert(0, m_personitem);
                    m_personitem.ReDraw();
                    // Canvas size and Bounds follow the new item; for example an item 640 wide and
                    // 480 high gives a 640 by 480 canvas and Rect(0,0,640,480).
                    panelControl.MapControl.UiMapCanvas.Width = m_personitem.Width;
                    panelControl.MapControl.UiMapCanvas.Height = m_personitem.Height;
                    panelControl.MapControl.UiMapCanvas.Bounds = new Rect(0,0, m_personitem.Width, m_personitem.Height);
                }
            });
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {


            // Stores whichever item is current, including one made by loading an image.
            m_personarea.DefaultPersonItem = m_personitem;

          
            this.DialogResult = DialogResult.OK;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        private void OnDrawText_Click(object sender, RoutedEventArgs e)
        {
            // Enables the canvas mode that MapCanvasControl_MouseDown requires.
            panelControl.MapControl.UiMapCanvas.UseDrawMethods(ShowModel.DrawCell);
        }


    }
}
