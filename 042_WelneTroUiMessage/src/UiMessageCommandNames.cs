/*
 * Groups of int constants, mostly references to UiMsgID members, so each module compares command
 * ids against its own names while the numbers are kept in one place. Changing a UiMsgID member
 * changes every alias of it. Being const, the values are copied into each assembly that uses them,
 * so those assemblies must be rebuilt to see a change. Two entries do not follow the pattern and
 * are noted where they occur.
 */
using WelneTro.UiMessageID;
using WelneTro.UiObject;

// The names the UI parts give to the command numbers of UiMsgID (one command under several names).
namespace WelneTro.UiMessage
{
    public static class CommNO
    {
        /// <summary>
        /// This is the same UiMsgID member as CMD_RequestCreateObject, U_T_ADD_EQUIPMENT,
        /// c_ltAddObject, AddNameObject, UiMessageXType_SaveObjectPara and
        /// AlarmEditor_CreateObject, so all seven compare equal.
        /// </summary>
        public const int InsertObject = UiMsgID.MSG_0x00000001;
        /// <summary>
        /// This is the most shared member here. It is named again in CommandTypeEnum,
        /// UiMessageType, UiServerMessageTypesEnum, UiMessageXType_Server, UiUcMessageCommon,
        /// CommunicatorMessageCode, UiLinkNameObjectCommandId, MsgCommand, MsgCode,
        /// UiMessageClassID, BaseMessageCmdId and MessageCode.
        /// </summary>
        public const int GetObject = UiMsgID.MSG_0x00000007;
        /// <summary>
        /// Shares its member with CMD_IndicationModifyObjectsComplete and UpdateNameObjectRspCmdId.
        /// </summary>
        public const int UpdateObject = UiMsgID.MSG_0x0000F004;
        // A list of MoveObjectIdentityInfo (object, new parent, old parent); answered with the same list and a result each.
        public const int MoveObject = UiMsgID.MSG_0x00000003;
    }

    public static class CommandTypeEnum
    {
        public const int CMD_RequestCreateObject = UiMsgID.MSG_0x00000001;
        /// <summary>
        /// The same member is also c_ltDeleteObject, DeleteNameObject, UiMessageXType_DeleteObject,
        /// AlarmEditor_DeleteObjects and UiMessageClassEnum.DBOperation.
        /// </summary>
        public const int CMD_RequestDeleteObject = UiMsgID.MSG_0x00000002;
        public const int CMD_RequestSubAreaStructure = UiMsgID.MSG_0x00000007;
        /// <summary>
        /// Also named UiMessageXType_GetSubObjects, GetSubObjectById, GET_OBJECTS and
        /// C_S_GET_SERVER_OBJ_REQ.
        /// </summary>
        public const int CMD_RequestGetSubObjects = UiMsgID.MSG_0x00000008;
        /// <summary>
        /// Also named U_OS_MODIFY_SOME_INFO_OBJECT_PROPERTY, c_ltResetAttributeOfClassStaticly,
        /// UpdateNameObject, EditNameObjectRqst, UiMessageXType_SetObject, AlarmEditor_SaveObjects
        /// and ID_MSG_NAMEOBJECT_EDIT_BAG.
        /// </summary>
        public const int CMD_RequestModifySubArea = UiMsgID.MSG_0x0000000D;
        /// <summary>
        /// Also named AddNameObjectRspCmdId.
        /// </summary>
        public const int CMD_IndicationCreateObjectsComplete = UiMsgID.MSG_0x0000F001;
        public const int CMD_IndicationModifyObjectsComplete = UiMsgID.MSG_0x0000F004;
    }

    public static class UiMessageType
    {
        public const int U_T_ADD_EQUIPMENT = UiMsgID.MSG_0x00000001;
        public const int OrderGetOneObject = UiMsgID.MSG_0x00000007;
        /// <summary>
        /// Also named c_ltQueryAttributeAllOfClassStaticly, UiClassIdDefineOnWorkStation.DataItem,
        /// UiMessageClassEnum.Service and C_S_GET_CLASS_OBJ_REQ.
        /// </summary>
        public const int SendGetObjectsPermitClass = UiMsgID.MSG_0x0000000C;
        public const int U_OS_MODIFY_SOME_INFO_OBJECT_PROPERTY = UiMsgID.MSG_0x0000000D;
        public const int SQLQueryCommand = UiMsgID.MSG_0x00080001;
        // Device id, point index and save mode; answered with the point.
        public const int GetSinglePointRequest = UiMsgID.MSG_0x0002000A;
    }

    public static class MessageClassTag
    {
        public const int c_ltAddObject = UiMsgID.MSG_0x00000001;
        public const int c_ltDeleteObject = UiMsgID.MSG_0x00000002;
        public const int c_ltQueryAttributeAllOfClassStaticly = UiMsgID.MSG_0x0000000C;
        public const int c_ltResetAttributeOfClassStaticly = UiMsgID.MSG_0x0000000D;
    }

    public static class MsgOperator
    {
        public const int AddNameObject = UiMsgID.MSG_0x00000001;
        public const int DeleteNameObject = UiMsgID.MSG_0x00000002;
        public const int UpdateNameObject = UiMsgID.MSG_0x0000000D;
    }

    public static class UiServerMessageTypesEnum
    {
        public const int GetObjectListFromID = UiMsgID.MSG_0x00000007;
        public const int EditNameObjectRqst = UiMsgID.MSG_0x0000000D;
    }

    public static class UiMessageXType_Server
    {
        public const int UiMessageXType_SaveObjectPara = UiMsgID.MSG_0x00000001;
        public const int UiMessageXType_DeleteObject = UiMsgID.MSG_0x00000002;
        public const int UiMessageXType_GetObject = UiMsgID.MSG_0x00000007;
        public const int UiMessageXType_GetSubObjects = UiMsgID.MSG_0x00000008;
        public const int UiMessageXType_SetObject = UiMsgID.MSG_0x0000000D;
        // Container id and save mode; answered with the names and the objects it holds.
        public const int UiMessageXType_GetObjectPara = UiMsgID.MSG_0x00020018;
        // The devices (identities) and the alarm condition; answered with the condition as the server stored it.
        public const int UiMessageXType_BuildAlarmCondition = UiMsgID.MSG_0x00020001;
        public const int UiMessageXType_SetAlarmCondition = UiMsgID.MSG_0x00020002;
    }

    public static class UiUcMessageCommon
    {
        public const int AlarmEditor_CreateObject = UiMsgID.MSG_0x00000001;
        public const int AlarmEditor_DeleteObjects = UiMsgID.MSG_0x00000002;
        public const int AlarmEditor_GetObjectsByIDs = UiMsgID.MSG_0x00000007;
        public const int AlarmEditor_GetAllDevicePointBU = UiMsgID.MSG_0x00000009;
        public const int AlarmEditor_SaveObjects = UiMsgID.MSG_0x0000000D;
    }

    public static class UiMessageBasic
    {
        public const int GetSubObjectById = UiMsgID.MSG_0x00000008;
        /// <summary>
        /// Same member as UiMessageXType_GetObjectPara.
        /// </summary>
        public const int GetLab = UiMsgID.MSG_0x00020018;
    }

    public static class UiMessage
    {
        /// <summary>
        /// GetFilterFullNameObject shares its member with AlarmEditor_GetAllDevicePointBU and
        /// GetSpecialSubObjectsReqCmdId. GetPointsInfo shares its member with
        /// WORKSTATION_TO_REPOINT and ID_MSG_DEVICE_BAG.
        /// </summary>
        public static class Event
        {
            // Save mode, container and class filter; answered with the sub-objects.
            public const int GetFilterFullNameObject = UiMsgID.MSG_0x00000009;
            // A list of DevicePointMsg; answered with a DevicePointMsgReturn each.
            public const int GetPointsInfo = UiMsgID.MSG_0x0002000F;
        }
    }

    public static class UiWorkStationMsg
    {
        public const int GET_OBJECTS = UiMsgID.MSG_0x00000008;
    }

    public static class UiMessageArguement
    {
        public const int UiMsgArgValue_SecurityCell_GetCellDeleAndSubTypes = UiMsgID.MSG_0x0002001B;
    }

    public static class CommunicatorMessageCode
    {
        public const int GetObject = UiMsgID.MSG_0x00000007;
    }

    public static class UiClassIdDefineOnWorkStation
    {
        public const int DataItem = UiMsgID.MSG_0x0000000C;
        /// <summary>
        /// Unlike its neighbours, this is a UiClassID value cast to int rather than a UiMsgID
        /// member, so it follows UiClassID.
        /// </summary>
        public const int DevicePointAlarmCondition = (int)UiClassID.UiDevicePointAlarmCondition;
    }

    public static class UiLinkNameObjectCommandId
    {
        public const int GetNameObjectReqCmdId = UiMsgID.MSG_0x00000007;
        public const int GetSpecialSubObjectsReqCmdId = UiMsgID.MSG_0x00000009;
        public const int AddNameObjectRspCmdId = UiMsgID.MSG_0x0000F001;
        public const int DelNameObjectRspCmdId = UiMsgID.MSG_0x0000F003;
        public const int UpdateNameObjectRspCmdId = UiMsgID.MSG_0x0000F004;
    }

    public static class MsgCommand
    {
        public const int FRAW_GET_NAMEOBJECT_BYID = UiMsgID.MSG_0x00000007;
        public const int WORKSTATION_TO_REPOINT = UiMsgID.MSG_0x0002000F;
    }

    public static class MsgCode
    {
        public const int GetNameObjectInfoBeforeSaveRequest = UiMsgID.MSG_0x00000007;
    }

    public static class UiMessageClassEnum
    {
        public const int DBOperation = UiMsgID.MSG_0x00000002;
        public const int Service = UiMsgID.MSG_0x0000000C;
    }

    public static class UiMessageClassID
    {
        public const int S_C_GET_SERVER_OBJ_REQ = UiMsgID.MSG_0x00000007;
        public const int C_S_GET_SERVER_OBJ_REQ = UiMsgID.MSG_0x00000008;
        public const int C_S_GET_CLASS_OBJ_REQ = UiMsgID.MSG_0x0000000C;
    }

    public static class UiMessageCmd
    {
        /// <summary>
        /// Same member as DeviceMessageCmdId.OPERATE_RSP_POINTS.
        /// </summary>
        public const int SubObjectsValueReport = UiMsgID.MSG_0x0002F005;
        // Device id and point id, the two ints its serializer writes.
        public const int LoadSubObjectToStandardValue = UiMsgID.MSG_0x0002000C;
    }

    public static class WorkStationMsgId
    {
        /// <summary>
        /// GET_CELLS reappears as ID_MSG_EDIT_GET_BD_PROPERTY_BAG and SAVE_CELLS as
        /// ID_MSG_EDIT_ADD_BD_PROPERTY_BAG; GET_CELL has no alias.
        /// </summary>
        public const int PREDEFINED_GROUP_GET_CELLS = UiMsgID.MSG_0x000A0007;
        public const int PREDEFINED_GROUP_GET_CELL = UiMsgID.MSG_0x000A0008;
        public const int PREDEFINED_GROUP_SAVE_CELLS = UiMsgID.MSG_0x000A0009;
    }

    public static class DeviceMessageCmdId
    {
        public const int OPERATE_REPORT_POINTS = UiMsgID.MSG_0x00020011;
        /// <summary>
        /// A plain literal rather than a UiMsgID member, so it does not change when UiMsgID
        /// changes.
        /// </summary>
        public const int OPERATE_RSP_POINTS_VALUE = 0x0002F001;
        public const int OPERATE_RSP_POINTS = UiMsgID.MSG_0x0002F005;
    }

    public static class BaseMessageCmdId
    {
        public const int GET_TYPESNAMEOBJECT = UiMsgID.MSG_0x00000007;
    }
}

namespace WelneTro
{
    /// <summary>
    /// Declared in the outer WelneTro namespace, unlike the classes above, so code anywhere under
    /// WelneTro reaches it without importing WelneTro.UiMessage.
    /// </summary>
    public static class MessageCode
    {
        public const int ID_MSG_NAMEOBJECT_GET_BAG = UiMsgID.MSG_0x00000007;
        public const int ID_MSG_NAMEOBJECT_EDIT_BAG = UiMsgID.MSG_0x0000000D;
        public const int ID_MSG_DEVICE_BAG = UiMsgID.MSG_0x0002000F;
        public const int ID_MSG_EDIT_GET_BD_PROPERTY_BAG = UiMsgID.MSG_0x000A0007;
        public const int ID_MSG_EDIT_ADD_BD_PROPERTY_BAG = UiMsgID.MSG_0x000A0009;
        public const int ID_MSG_EDIT_DELETE_BD_PROPERTY_BAG = UiMsgID.MSG_0x000A000A;
    }
}
