/*
 * Keeps one prototype mouse tool per ShowModel for a canvas and hands out copies of it.
 * Register(MapCanvas) must run first. It empties the table and builds each prototype against that
 * canvas. After that, GetMouseAction returns the matching prototype's Clone, or null for a model
 * that was not registered. GetShowModel maps from a tool's exact runtime type back to its model,
 * and IsMapCusomCell tests an item's exact type against a small static list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace WelneTro.MapCtrl
{
    public class MapItemManage
    {
        /// <summary>
        /// Filled lazily on first use by IsMapCusomCell and shared by every instance.
        /// </summary>
        static List<Type> s_ListCustomCell = null;

        /// <summary>
        /// 保存类型名称与工具
        /// </summary>
        Dictionary<ShowModel, IMouseAction> RegisterDictionary = new Dictionary<ShowModel, IMouseAction>();
        /// <summary>
        /// A model that is already a key is skipped, so the first prototype registered for a model
        /// wins and Dictionary.Add never meets a duplicate key.
        /// </summary>
        private void Register(ShowModel model, IMouseAction mouseAction)
        {
            foreach (ShowModel m in RegisterDictionary.Keys)
            {
                if (model == m)
                    return;
            }

            RegisterDictionary.Add(model, mouseAction);
        }

        /// <summary>
        /// 通过视图画图类型取出画图工具
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public IMouseAction GetMouseAction(ShowModel model)
        {
            IMouseAction mapItem;
            if (RegisterDictionary.TryGetValue(model, out mapItem))
            {
                // The stored prototype itself is never handed out; callers receive whatever its
                // Clone creates.
                return mapItem.Clone();
            }
            else
                return null;
        }

        /// <summary>
        /// 注册功能
        /// </summary>
        /// <param name="mapCanvas"></param>
        public void Register(MapCanvas mapCanvas)
        {
            // Clearing first lets a repeated call rebind the tools to a new canvas. Without it,
            // the private Register would skip every existing key and keep the prototypes built for
            // the old canvas.
            RegisterDictionary.Clear();

            Register(ShowModel.DrawAreaModel, new MapItemArea(mapCanvas));

            Register(ShowModel.DeleteAreaModel, new MapDeleteItem(mapCanvas));
          
            Register(ShowModel.DrawEllipseModel, new MapEllipse(mapCanvas));

            Register(ShowModel.DrawRectangleModel, new MapRectangle(mapCanvas));
          
            Register(ShowModel.EditItemModel, new MapItemImage(mapCanvas));

            Register(ShowModel.MoveCanvasModel, new MapMoveItem(mapCanvas));

            Register(ShowModel.ShowTimeModel, new MapShowTime(mapCanvas));

            Register(ShowModel.CanvasSizeChangeModel, new MapCanvasSizeChange(mapCanvas));

            Register(ShowModel.MapCustomizeBaseCell, new MapCustomizeBaseCell(mapCanvas));
          
            Register(ShowModel.MapCustomizeCell, new MapCustomizeCell(mapCanvas));

            Register(ShowModel.MapCurveView, new MapCurveView(mapCanvas));

            Register(ShowModel.MapItemGroup, new MapItemGroup(mapCanvas));

            Register(ShowModel.MapAutoArrangementItem, new MapAutoArrangementItem(mapCanvas));

            Register(ShowModel.MapItemPie, new MapItemPie(mapCanvas));

            Register(ShowModel.MapText, new MapCustomizeText(mapCanvas));

            Register(ShowModel.MapInterval, new MapItemInterval(mapCanvas));

            Register(ShowModel.MapPersonArea, new MapPersonArea(mapCanvas));

            Register(ShowModel.MapPseronItem, new MapPersonItem(mapCanvas));

            Register(ShowModel.MapMainPersonArea, new MapMainPersonArea(mapCanvas));

            Register(ShowModel.MapTableItem, new MapTable(mapCanvas));
        }

        /// <summary>
        /// 通过调用的类型取出显示模式
        /// </summary>
        /// <param name="maptype"></param>
        /// <returns></returns>
        public ShowModel GetShowModel(Type maptype)
        {
            // Matches on exact runtime type, so a subclass of a registered tool is not found.
            // Single throws InvalidOperationException when no prototype, or more than one, has
            // that type.
            return RegisterDictionary.Single(showmodel => {
                if (showmodel.Value.GetType() == maptype)
                    return true;
                else
                    return false;
            }).Key;
        }

        /// <summary>
        /// 判断是否是自定义表格的单元元素
        /// </summary>
        /// <param name="mapitem"></param>
        /// <returns></returns>
        public static bool IsMapCusomCell(MapItem mapitem)
        {
            // Only MapCustomizeBaseCell and MapItemPie count, again by exact type. A null item
            // throws NullReferenceException from GetType.
            if (null == s_ListCustomCell)
            {
                s_ListCustomCell = new List<Type>();
                s_ListCustomCell.Add(typeof(MapCustomizeBaseCell));
                s_ListCustomCell.Add( typeof( MapItemPie));
            }
            return s_ListCustomCell.Contains(mapitem.GetType());
        }
    }
}
