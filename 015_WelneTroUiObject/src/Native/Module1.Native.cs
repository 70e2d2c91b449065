// The native functions that 015's wrappers call, written in C# over the native structs.
using UiAccess;
using WelneTro.UiObject;

internal unsafe partial class Module1
{
    // CAlarmClass
    internal static UiClassID fdq() { return UiClassID.AlarmClass; }
    internal static int fdp(CAlarmClass* p) { return p->m_bInherent; }
    internal static uint fdo(CAlarmClass* p) { return p->m_nLevel; }
    internal static void fdn(CAlarmClass* p, uint value) { p->m_nLevel = value; }
    internal static uint fdm(CAlarmClass* p) { return p->m_nVersion; }
    internal static void fdl(CAlarmClass* p, uint value) { p->m_nVersion = value; }

    // CDevice
    internal static UiClassID fhl() { return UiClassID.Device; }
    internal static uint fhk(CDevice* p) { return p->m_nResponseTime; }
    internal static void fhj(CDevice* p, uint value) { p->m_nResponseTime = value; }
    internal static uint fhi(CDevice* p) { return p->m_nDeviceChannelCount; }
    internal static uint fhh(CDevice* p) { return p->m_nVersion; }
    internal static void fhg(CDevice* p, uint value) { p->m_nVersion = value; }
    internal static ulong fft(CDevice* p) { return p->m_nIdentifier; }
    internal static void ffs(CDevice* p, ulong value) { p->m_nIdentifier = value; }
    internal static uint ffr(CDevice* p) { return p->m_nControllerPointUploadInterval; }
    internal static void ffq(CDevice* p, uint value) { p->m_nControllerPointUploadInterval = value; }
    internal static uint ffn(CDevice* p) { return p->m_nBackupDeviceID; }
    internal static uint ffm(CDevice* p) { return p->m_nCOVT_ConfigVersion; }
    internal static void ffl(CDevice* p, uint value) { p->m_nCOVT_ConfigVersion = value; }
    internal static uint ffk(CDevice* p) { return p->m_nCollectFailCheckTime; }
    internal static void ffj(CDevice* p, uint value) { p->m_nCollectFailCheckTime = value; }
    internal static uint ffi(CDevice* p) { return p->m_nOfflineAlarmDuration; }
    internal static void ffh(CDevice* p, uint value) { p->m_nOfflineAlarmDuration = value; }
    internal static uint ffg(CDevice* p) { return p->m_nOnlinePointIndex; }
    internal static void fff(CDevice* p, uint value) { p->m_nOnlinePointIndex = value; }
    internal static uint ffe(CDevice* p) { return p->m_nOnlinePointMethod; }
    internal static void ffd(CDevice* p, uint value) { p->m_nOnlinePointMethod = value; }

    // CDeviceActInfo
    internal static uint fgp(CDeviceActInfo* p) { return p->m_nDevice; }
    internal static void fgd(CDeviceActInfo* p, uint value) { p->m_nDevice = value; }
    internal static uint fgo(CDeviceActInfo* p) { return p->m_nAction; }
    internal static void fgc(CDeviceActInfo* p, uint value) { p->m_nAction = value; }
}
