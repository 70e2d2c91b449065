// The native device objects (the C++ side of 015's UiDeviceBase and UiDeviceAct), written in C#.
using System.Runtime.InteropServices;

namespace UiAccess
{
    [StructLayout(LayoutKind.Explicit, Size = 0x140)]
    public struct CDevice
    {
        [FieldOffset(0)] public CNameObject m_NameObject;
        [FieldOffset(0x100)] public uint m_nResponseTime;
        [FieldOffset(0x104)] public uint m_nDeviceChannelCount;
        [FieldOffset(0x108)] public uint m_nVersion;
        [FieldOffset(0x110)] public ulong m_nIdentifier;
        [FieldOffset(0x118)] public uint m_nControllerPointUploadInterval;
        [FieldOffset(0x11c)] public uint m_nBackupDeviceID;
        [FieldOffset(0x120)] public uint m_nCOVT_ConfigVersion;
        [FieldOffset(0x124)] public uint m_nCollectFailCheckTime;
        [FieldOffset(0x128)] public uint m_nOfflineAlarmDuration;
        [FieldOffset(0x12c)] public uint m_nOnlinePointIndex;
        [FieldOffset(0x130)] public uint m_nOnlinePointMethod;
    }
}

/// <summary>
/// One device action: the device and the action code.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct CDeviceActInfo
{
    public uint m_nDevice;
    public uint m_nAction;
}
