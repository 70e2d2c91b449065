namespace WelneTro.MapCtrl
{
    /// <summary>
    /// 展示模式
    /// </summary>
    public enum ShowModel
    {
        /// <summary>
        /// 没有赋值
        /// </summary>
        None = -1,
        /// <summary>
        /// 时间展示模式
        /// </summary>
        ShowTimeModel = 0,
        /// <summary>
        /// 编辑个体项
        /// </summary>
        EditItemModel,
        /// <summary>
        /// 绘制区域单个样式
        /// </summary>
        DrawAreaModel,
        /// <summary>
        /// 绘制单个矩形样式
        /// </summary>
        DrawRectangleModel,
        /// <summary>
        /// 移动画布模式
        /// </summary>
        MoveCanvasModel,
        /// <summary>
        /// 删除区域
        /// </summary>
        DeleteAreaModel,
        /// <summary>
        /// 绘制椭圆形
        /// </summary>
        DrawEllipseModel,
        /// <summary>
        /// 改变画布大小
        /// </summary>
        CanvasSizeChangeModel,
        /// <summary>
        /// 修改自项类线
        /// </summary>
        MapCustomizeBaseCell,
        /// <summary>
        /// 修改自项
        /// </summary>
        MapCustomizeCell,
        /// <summary>
        /// 画曲线
        /// </summary>
        MapCurveView,

        /// <summary>
        /// 组合
        /// </summary>
        MapItemGroup,
        /// <summary>
        /// 自动排列
        /// </summary>
        MapAutoArrangementItem,
        /// <summary>
        /// 饼图
        /// </summary>
        MapItemPie,
        /// <summary>
        /// 字符
        /// </summary>
        MapText,
        /// <summary>
        /// 比率
        /// </summary>
        MapInterval,
        /// <summary>
        /// 人物区域
        /// </summary>
        MapPersonArea,
        /// <summary>
        /// 人物项
        /// </summary>
        MapPseronItem,
        /// <summary>
        /// 主人物区域
        /// </summary>
        MapMainPersonArea,
        /// <summary>
        /// 表格项
        /// </summary>
        MapTableItem,
        /// <summary>
        /// 编辑GIF单元（不移动子单元）
        /// </summary>
        GifEditModel,
        /// <summary>
        /// 在人员项上绘制标签（由编辑窗口处理鼠标）
        /// </summary>
        DrawCell,

        /// <summary>
        /// 运行展示：不用绘图工具（由 MapCtrlEx 平移），心跳跳动，饼图显示
        /// </summary>
        Operating,
        Back = Operating,
        Background = Operating,
        LiveShow = Operating,
        ShowModel_Run = Operating,
        DeviceMapModel = Operating,
        /// <summary>
        /// 拖动即平移画布（MapCtrlEx），不用绘图工具
        /// </summary>
        Edit,
        /// <summary>
        /// 编辑全部项；与编辑个体项相同
        /// </summary>
        All = EditItemModel,
        SHOW_ALL = EditItemModel,
        Middle = EditItemModel,
        /// <summary>
        /// 绘制人员区域
        /// </summary>
        DrwaPersonArea = MapPersonArea
    }
}
