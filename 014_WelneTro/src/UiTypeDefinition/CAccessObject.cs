// The native access objects (the C++ side of 014's wrappers), written in C#: each type names the
// fields that its wrappers reach, at the offsets they read.
using System.Runtime.InteropServices;

namespace UiTypeDefinition
{
    /// <summary>
    /// Each type here puts its base at offset 0, so a pointer to any of them is also a pointer to
    /// its CNameObject header. The 0x40 size matches CNameObject.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 0x40)]
    public struct CAccessObject
    {
        [FieldOffset(0)] public CNameObject m_NameObject;
    }

    [StructLayout(LayoutKind.Explicit, Size = 0x40)]
    public struct CContainer
    {
        [FieldOffset(0)] public CAccessObject m_AccessObject;
    }

    [StructLayout(LayoutKind.Explicit, Size = 0x40)]
    public struct CAreaGroup
    {
        [FieldOffset(0)] public CContainer m_Container;
    }

    [StructLayout(LayoutKind.Explicit, Size = 0x40)]
    public struct COperatorGroup
    {
        [FieldOffset(0)] public CContainer m_Container;
    }

    [StructLayout(LayoutKind.Explicit, Size = 0x40)]
    public struct CSysManagerGroupMJ
    {
        [FieldOffset(0)] public COperatorGroup m_OperatorGroup;
    }

    [StructLayout(LayoutKind.Explicit, Size = 0x40)]
    public struct CServiceGroupMJ
    {
        [FieldOffset(0)] public COperatorGroup m_OperatorGroup;
    }

    [StructLayout(LayoutKind.Explicit, Size = 0x40)]
    public struct COndutyGroupMJ
    {
        [FieldOffset(0)] public COperatorGroup m_OperatorGroup;
    }

    /// <summary>
    /// COperator reaches 0x120 bytes, which still fits inside the 0x400 block that
    /// CNameObject.Create allocates.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 0x120)]
    public struct COperator
    {
        [FieldOffset(0)] public CAccessObject m_AccessObject;
        [FieldOffset(216)] public int m_nInvalidLoginTimes;
        /// <summary>
        /// CSocialSecurity is 16 bytes, so it ends at 248, before m_nShowTime at 0x100 (256).
        /// </summary>
        [FieldOffset(232)] public CSocialSecurity m_SocialSecurity;
        [FieldOffset(0x100)] public uint m_nShowTime;
        [FieldOffset(0x104)] public uint m_nPollingTimeStart;
        [FieldOffset(0x108)] public uint m_nPollingTimeEnd;
        [FieldOffset(0x10c)] public int m_bUsePolling;
        [FieldOffset(0x110)] public int m_bPasswordExpiration;
        [FieldOffset(0x114)] public uint m_nExpirationDay;
        [FieldOffset(0x118)] public uint m_nRemindDay;
    }

    [StructLayout(LayoutKind.Explicit, Size = 0x120)]
    public struct CAdminActor
    {
        [FieldOffset(0)] public COperator m_Operator;
    }
}
