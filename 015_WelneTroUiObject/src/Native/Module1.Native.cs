// The native functions that 015's wrappers call, written in C# over the native structs.
using UiAccess;
using WelneTro.UiObject;

internal unsafe partial class Module1
{
    // CAlarmClass
    internal static UiClassID ObjAlarmClassId() { return UiClassID.AlarmClass; }
    /// <summary>
    /// Each accessor reads or writes one field of the native struct through the pointer it is
    /// given, with no null check and no range check on the values set.
    /// </summary>
    internal static int CAlarmClass_GetInherent(CAlarmClass* p) { return p->m_bInherent; }
    internal static uint CAlarmClass_GetLevel(CAlarmClass* p) { return p->m_nLevel; }
    internal static void CAlarmClass_SetLevel(CAlarmClass* p, uint value) { p->m_nLevel = value; }
    internal static uint CAlarmClass_GetVersion(CAlarmClass* p) { return p->m_nVersion; }
    internal static void CAlarmClass_SetVersion(CAlarmClass* p, uint value) { p->m_nVersion = value; }

    // CDevice
    internal static UiClassID ObjDeviceClassId() { return UiClassID.Device; }
    /// <summary>
    /// Response time, version and the other device settings are plain uint fields at their CDevice
    /// offsets; a setter changes the native block at once, so every wrapper over the same pointer
    /// sees it.
    /// </summary>
    internal static uint CDevice_GetResponseTime(CDevice* p) { return p->m_nResponseTime; }
    internal static void CDevice_SetResponseTime(CDevice* p, uint value) { p->m_nResponseTime = value; }
    /// <summary>
    /// Channel count and backup device id have getters only here; they change only through writes
    /// to CDevice outside these accessors.
    /// </summary>
    internal static uint CDevice_GetDeviceChannelCount(CDevice* p) { return p->m_nDeviceChannelCount; }
    internal static uint CDevice_GetVersion(CDevice* p) { return p->m_nVersion; }
    internal static void CDevice_SetVersion(CDevice* p, uint value) { p->m_nVersion = value; }
    /// <summary>
    /// The identifier is the one 64-bit field, at 0x110, so it is returned whole as a ulong.
    /// </summary>
    internal static ulong CDevice_GetIdentifier(CDevice* p) { return p->m_nIdentifier; }
    internal static void CDevice_SetIdentifier(CDevice* p, ulong value) { p->m_nIdentifier = value; }
    internal static uint CDevice_GetControllerPointUploadInterval(CDevice* p) { return p->m_nControllerPointUploadInterval; }
    internal static void CDevice_SetControllerPointUploadInterval(CDevice* p, uint value) { p->m_nControllerPointUploadInterval = value; }
    internal static uint CDevice_GetBackupDeviceID(CDevice* p) { return p->m_nBackupDeviceID; }
    internal static uint CDevice_GetCOVT_ConfigVersion(CDevice* p) { return p->m_nCOVT_ConfigVersion; }
    internal static void CDevice_SetCOVT_ConfigVersion(CDevice* p, uint value) { p->m_nCOVT_ConfigVersion = value; }
    internal static uint CDevice_GetCollectFailCheckTime(CDevice* p) { return p->m_nCollectFailCheckTime; }
    internal static void CDevice_SetCollectFailCheckTime(CDevice* p, uint value) { p->m_nCollectFailCheckTime = value; }
    internal static uint CDevice_GetOfflineAlarmDuration(CDevice* p) { return p->m_nOfflineAlarmDuration; }
    internal static void CDevice_SetOfflineAlarmDuration(CDevice* p, uint value) { p->m_nOfflineAlarmDuration = value; }
    /// <summary>
    /// Online point index and method are separate fields at 0x12c and 0x130; setting one leaves the
    /// other as it was.
    /// </summary>
    internal static uint CDevice_GetOnlinePointIndex(CDevice* p) { return p->m_nOnlinePointIndex; }
    internal static void CDevice_SetOnlinePointIndex(CDevice* p, uint value) { p->m_nOnlinePointIndex = value; }
    internal static uint CDevice_GetOnlinePointMethod(CDevice* p) { return p->m_nOnlinePointMethod; }
    internal static void CDevice_SetOnlinePointMethod(CDevice* p, uint value) { p->m_nOnlinePointMethod = value; }

    // CDeviceActInfo
    internal static uint CDeviceActInfo_GetDevice(CDeviceActInfo* p) { return p->m_nDevice; }
    /// <summary>
    /// CDeviceActInfo is sequential, so the device number is the first 4 bytes and the action the
    /// next 4.
    /// </summary>
    internal static void CDeviceActInfo_SetDevice(CDeviceActInfo* p, uint value) { p->m_nDevice = value; }
    internal static uint CDeviceActInfo_GetAction(CDeviceActInfo* p) { return p->m_nAction; }
    internal static void CDeviceActInfo_SetAction(CDeviceActInfo* p, uint value) { p->m_nAction = value; }
}
