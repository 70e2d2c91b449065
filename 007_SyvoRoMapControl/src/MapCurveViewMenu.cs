using WelneTro.MapCtrl;
using WelneTro.Utility.MultiLanguage;

namespace SyvoRo.MapControl
{
    /// <summary>
    /// 曲线图元的右键菜单
    /// </summary>
    public class MapCurveViewMenu : MapCustomizeMenu
    {
        /// <summary>
        /// Items are cleared before loading so only the entries from "MapCurveViewMenus" appear.
        /// </summary>
        public MapCurveViewMenu(object baseControl) : base(baseControl)
        {
            this.Items.Clear();
            GetMenu("MapCurveViewMenus", this.GetType());
        }

        /// <summary>
        /// 设置曲线参数：时间轴长度、刻度间隔、点线轴颜色和线宽
        /// </summary>
        public void Setting()
        {
            var editControl = (EditeMapControl)Data[0];
            var curve = editControl.SelectItem as MapCurveView;
            if (curve == null)
            {
                return;
            }
            var setView = new SetMapCurveView();
            setView.Header = MultiLanguageHelper.GetMultiLanguage("MapCurveViewMenu.Setting", this);
            setView.TimeLine = curve.TimeLength;
            setView.InvertalValue = curve.IntervalValue;
            setView.DoatColor = curve.DotColor;
            setView.LineColor = curve.LineColor;
            setView.LineThinkcess = curve.LineThickness;
            setView.AxisColor = curve.AxisColor;
            setView.Finish += (isOk) =>
            {
                if (isOk)
                {
                    curve.TimeLength = setView.TimeLine;
                    curve.IntervalValue = setView.InvertalValue;
                    curve.DotColor = setView.DoatColor;
                    curve.LineColor = setView.LineColor;
                    curve.LineThickness = setView.LineThinkcess;
                    curve.AxisColor = setView.AxisColor;
                    curve.IsChange = true;
                    curve.ReDraw();
                }
                setView.Close();
            };
            setView.ShowDialog(null, false, false);
        }
    }
}
