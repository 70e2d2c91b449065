/*
 * Names the command numbers of this serializer group. It also declares an empty marker attribute
 * that can be placed only on classes and carries no data.
 */
using System;

namespace WelneTro.UiMessageSerializer000A_000B
{
    /// <summary>
    /// 地图, GIS, 登录显示与心跳的命令号(0x000A 为请求, 0x000B 为应答)
    /// </summary>
    public enum CommandID
    {
        /// <summary>
        /// Request and acknowledge names come in pairs that share the low 16 bits, as 0x000A0005
        /// here and 0x000B0005 below do.
        /// </summary>
        checkDynamicUiObjectUpdateRequest = 0x000A0005,
        requestUiClassLibraryList = 0x000A0006,
        loginUserLoginShowRequest = 0x000A0007,
        messageHeartbeatingRequest = 0x000A000A,
        downloadUiObjectInfoBag0100 = 0x000A0100,
        downloadMapGISObjectInfoBag0101 = 0x000A0101,
        downloadUIObjectbag0102 = 0x000A0102,
        downloadElementSketchymap0103 = 0x000A0103,
        downloadUiObjectInfoBag0104 = 0x000A0104,
        downloadMapObjectInfoBag0200 = 0x000A0200,
        downloadMapGISObjectInfoBag0201 = 0x000A0201,
        downloadMapLogicObjectInfoBag0202 = 0x000A0202,
        downloadGISObjectInfoBag0203 = 0x000A0203,
        muiObjectChangedNotice = 0x000AF002,
        gisObjectChangedNotice = 0x000AF003,
        checkDynamicUiObjectUpdateAcknowledge = 0x000B0005,
        requestUiClassLibraryListAcknowledge = 0x000B0006,
        /// <summary>
        /// loginUserLoginShow has three 0x000B numbers, 0007 to 0009, against the single request
        /// 0x000A0007, so the low half does not always pair one to one.
        /// </summary>
        loginUserLoginShowSynchronize = 0x000B0007,
        loginUserLoginShowResponse = 0x000B0008,
        loginUserLoginShowAcknowledge = 0x000B0009,
        downloadUiObjectInfoAcknowledge0104 = 0x000B0104,
        downloadMapGISObjectInfoAcknowledge0201 = 0x000B0201,
        downloadMapLogicObjectInfoAcknowledge0202 = 0x000B0202,
        downloadGISObjectInfoAcknowledge0203 = 0x000B0203,
        /// <summary>
        /// Its low half 0x0260 matches no request number in this list.
        /// </summary>
        acknowledge = 0x000B0260,
    }

    /// <summary>
    /// 标记一个消息序列化器(SerializerManager 按 Serializer 基类找到它们)
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class MessageSerializerAttribute : Attribute
    {
    }
}
