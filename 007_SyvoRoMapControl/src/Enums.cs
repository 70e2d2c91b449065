namespace SyvoRo.MapControl
{
    /// <summary>
    /// 地图模板类型
    /// </summary>
    public enum MapTemeplateType
    {
        /// <summary>
        /// 未设置
        /// </summary>
        None = 0,
        /// <summary>
        /// 区域或者区域组
        /// </summary>
        AreaOrAreaGroupType = 1,
        /// <summary>
        /// 设备类型
        /// </summary>
        DeviceType = 2,
        /// <summary>
        /// 选择地图项类型
        /// </summary>
        SelectmapItem = 3,

        // 导出时的名称
        NormalMapTemplateType = AreaOrAreaGroupType,
        DeviceMapTemplateType = DeviceType,
        SelectMapTemplateType = SelectmapItem,
        SelectsType = SelectmapItem
    }
    /// <summary>
    /// Kinds of data a map item can be bound to.
    /// </summary>
    public enum MapBindingType
    {
        None=0,

        /// <summary>
        /// 设备监视点类型
        /// </summary>
        DevicePointBinding=1,

        /// <summary>
        /// 对象属性类型
        /// </summary>
        ObjectPropertyBinding = 2,

        /// <summary>
        /// 报警类型
        /// </summary>
        AlarmBinding=3,

        /// <summary>
        /// 按钮类型
        /// </summary>
        GeneralBinding=4,

        // 导出时写入的绑定标识名称
        DevicePoint = DevicePointBinding,
        MapItemProperty = ObjectPropertyBinding,
        DeviceAlarm = AlarmBinding,
        AnyNameObject = GeneralBinding
    }
    /// <summary>
    /// Version3 has the implicit value 3. These values may be stored, so existing numbers must not
    /// change.
    /// </summary>
    public enum CustomSimplenessVersion
    {
        Version1 = 1,
        Version2 =2,
        Version3,

        /// <summary>
        /// 基本版本：无显示模式
        /// </summary>
        Base = Version1,
        /// <summary>
        /// 之后的版本才有显示比例
        /// </summary>
        AddSizeRatio = Version2,
    }
    public enum SimplenessViewCellRelationVersion
    {
        Version1 = 1,
    }
    public enum SimplenessViewTemeplateFileVersion
    {
        Version1 = 1,
    }

    /// <summary>
    /// 单元格类型
    /// </summary>
    public enum CellDataType
    {
        /// <summary>
        /// 文本
        /// </summary>
        TextCell=1,
    }

    /// <summary>
    /// Display mode for the custom simple window. 0 is the default.
    /// </summary>
    public enum CustomSimpleWinModel
    {
         Default=0,
         AllCovered=1,
         Full = AllCovered
    }

}
