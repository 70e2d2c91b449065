/*
 * Context menu for the map editor that edits the text settings of the selected custom cell.
 * SetMapCharacterControl checks that the selection is a MapCustomizeBaseCell with a DefaultCell.
 * SetTextCell copies the cell's font, colour, size, precision, unit, position and description into
 * a fixed-width dialog. On OK it writes them back, marks the cell changed and redraws it.
 */
using WelneTro.MapCtrl;
using System.Windows;
using System.Windows.Controls;
using VCom.Windows;
using WelneTro.Utility.MultiLanguage;
using SyvoRo.MapControl;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using WelneTro;


namespace SyvoRo.MapControl
{
    /// <summary>
    /// 文字设置菜单
    /// </summary>
    public class MapCharacterControlMenu : MapCustomizeMenu
    {
        #region 方法
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="baseControl">编辑窗口实例</param>
        public MapCharacterControlMenu(object baseControl)
            : base(baseControl)
        {
            //获取菜单
            Items.Clear();
            // Clearing first removes any items already present, so that only the entries loaded
            // for "CharacterControlMenu" remain.
            GetMenu("CharacterControlMenu", GetType());
        }
        /// <summary>
        /// 文字控件设置
        /// </summary>
        public void SetMapCharacterControl()
        {
            // Data[0] must be the EditeMapControl passed to the constructor; any other type throws
            // InvalidCastException here.
            EditeMapControl editwin = (EditeMapControl)Data[0];
            if (editwin.SelectItem == null)
            {
                return;
            }
            MapCustomizeBaseCell figur = editwin.SelectItem as MapCustomizeBaseCell;
            // DefaultCell is required because SetTextCell reads and writes the font style and
            // value format through it.
            if (figur == null || figur.DefaultCell == null)
            {
                return;
            }
            SetTextCell(figur);
            return;
        }
        /// <summary>
        /// 设置标签
        /// </summary> 
        public void SetTextCell(MapCustomizeBaseCell mapBaseCell)
        {
            SetCharacterControl win = new SetCharacterControl();
            win.Header = MultiLanguageHelper.GetMultiLanguage("MapCharacterControlMenu.SetCharacterHeader", typeof(MapCharacterControlMenu));
            //去除拉伸功能  
            win.Width = 300;
            // Setting the minimum and maximum width equal to the width stops the user from
            // resizing the dialog horizontally.
            win.MinWidth = 300;
            win.MaxWidth = 300;
            win.Height = 310;

            //填入参数 
            win.Font = mapBaseCell.DefaultCell.FontStyle.Fontfamily;
            win.FontColor = mapBaseCell.DefaultCell.FontStyle.FontColor;
            win.FontSize = mapBaseCell.DefaultCell.FontStyle.FontSize;
            win.AccuracyMedian = mapBaseCell.DefaultCell.ValueAccuracy;
            win.UnitValue = mapBaseCell.DefaultCell.ValueUnit;
            win.StartLeft = mapBaseCell.StartLeft;
            win.StartTop = mapBaseCell.StartTop;
            win.Description = mapBaseCell.Description;
            // Values are copied back only when isOk is true. The dialog is closed for both
            // results, so Cancel leaves the cell untouched.
            win.Finish += delegate(bool isOk)
            {
                if (isOk == true)//如果返回确定 
                {
                    // IsChange is set before ReDraw so that the edit is recorded even though only
                    // properties changed.
                    mapBaseCell.IsChange = true;

                    mapBaseCell.DefaultCell.FontStyle.Fontfamily = win.Font;
                    mapBaseCell.DefaultCell.FontStyle.FontColor = win.FontColor;
                    mapBaseCell.DefaultCell.FontStyle.FontSize = win.FontSize;
                    mapBaseCell.DefaultCell.ValueAccuracy = win.AccuracyMedian;
                    mapBaseCell.DefaultCell.ValueUnit = win.UnitValue;
                    mapBaseCell.StartLeft = win.StartLeft;
                    mapBaseCell.StartTop = win.StartTop;
                    mapBaseCell.Description = win.Description;

                    mapBaseCell.ReDraw();
                }
                win.Close();
            };

            //模式对话框. 
            win.ShowDialog(null);
        }
        #endregion
    }
}
