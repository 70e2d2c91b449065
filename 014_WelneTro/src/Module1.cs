// The native functions that 014's wrappers call, written in C# over the native structs.
using System.Collections.Generic;
using UiTypeDefinition;
using WelneTro.UiObject;

internal static unsafe partial class Module1
{
    // NameObject: class id, id, server number, attribute, private data, save mode.
    internal static int ObjNameObjectClassId() { return (int)UiClassID.NameObject; }
    internal static uint CNameObject_GetId(CNameObject* p) { return p->m_nId; }
    internal static void CNameObject_SetId(CNameObject* p, uint nId) { p->m_nId = nId; }
    internal static int CNameObject_GetClassId(CNameObject* p) { return p->m_nClassId; }
    internal static uint CNameObject_GetSaveMode(CNameObject* p) { return p->m_nSaveMode; }
    internal static uint CNameObject_GetAttribute(CNameObject* p) { return p->m_nAttribute; }
    internal static void CNameObject_SetAttribute(CNameObject* p, uint nAttribute) { p->m_nAttribute = nAttribute; }
    internal static uint CNameObject_GetPrivateData(CNameObject* p) { return p->m_nPrivateData; }
    internal static uint CNameObject_GetServerNO(CNameObject* p) { return p->m_nServerNO; }
    internal static void CNameObject_SetServerNO(CNameObject* p, uint nServerNO) { p->m_nServerNO = nServerNO; }

    internal static int CSocialSecurity_GetType(CSocialSecurity* p) { return p->m_nType; }
    internal static void CSocialSecurity_SetType(CSocialSecurity* p, int nType) { p->m_nType = nType; }
    internal static int COperator__GetIdType(CSocialSecurity* p) { return p->m_nType; }
    internal static void COperator__SetIdType(CSocialSecurity* p, int nType) { p->m_nType = nType; }

    internal static int ObjAccessClassId() { return (int)UiClassID.AccessObject; }
    internal static int ObjContainerClassId() { return (int)UiClassID.Container; }
    internal static int ObjAreaGroupClassId() { return (int)UiClassID.AreaGroup; }
    internal static int ObjOperatorClassId() { return (int)UiClassID.Operator; }
    internal static int ObjOperatorId() { return (int)UiClassID.Operator; }
    internal static int ObjAdminActorId() { return (int)UiClassID.AdminActor; }
    internal static int ObjOperatorGroupClassId() { return (int)UiClassID.OperatorGroup; }
    internal static int ObjSysManagerGroupMJId() { return (int)UiClassID.SysManagerGroupMJ; }
    internal static int ObjServiceGroupMJId() { return (int)UiClassID.ServiceGroupMJ; }
    internal static int ObjOndutyGroupMJId() { return (int)UiClassID.OndutyGroupMJ; }

    internal static int ObjectPtrIsKindOf(CObject* p, int nClassId)
    {
        return CClassTable.IsDerivedFrom(p->m_nClassId, nClassId) ? 1 : 0;
    }

    internal static int IsDerivedFrom(uint nChild, uint nParent)
    {
        return CClassTable.IsDerivedFrom((int)nChild, (int)nParent) ? 1 : 0;
    }

    internal static int GetParentClassID(uint nChild)
    {
        return CClassTable.GetParent((int)nChild);
    }

    internal static int GetClassGradeGap(uint nClass1, uint nClass2)
    {
        return CClassTable.GetGradeGap((int)nClass1, (int)nClass2);
    }

    internal static uint ObjectTableVector_GetShowTime(COperator* p) { return p->m_nShowTime; }
    internal static void ObjectTableVector_SetShowTime(COperator* p, uint n) { p->m_nShowTime = n; }
    internal static uint ObjectTableVector_GetStartTime(COperator* p) { return p->m_nPollingTimeStart; }
    internal static void ObjectTableVector_SetStartTime(COperator* p, uint n) { p->m_nPollingTimeStart = n; }
    internal static uint ObjectTableVector_GetEndTime(COperator* p) { return p->m_nPollingTimeEnd; }
    internal static void ObjectTableVector_SetEndTime(COperator* p, uint n) { p->m_nPollingTimeEnd = n; }
    internal static int ObjectTableVector_GetUsePoll(COperator* p) { return p->m_bUsePolling; }
    internal static void ObjectTableVector_SetUsePoll(COperator* p, int n) { p->m_bUsePolling = n; }
    internal static int ObjectTableVector_GetPasswordExpirationFlag(COperator* p) { return p->m_bPasswordExpiration; }
    internal static void ObjectTableVector_SetPasswordExpirationFlag(COperator* p, int n) { p->m_bPasswordExpiration = n; }
    internal static uint ObjectTableVector_GetPasswordExpirationDay(COperator* p) { return p->m_nExpirationDay; }
    internal static void ObjectTableVector_SetPasswordExpirationDay(COperator* p, uint n) { p->m_nExpirationDay = n; }
    internal static uint ObjectTableVector_GetPasswordRemindDay(COperator* p) { return p->m_nRemindDay; }
    internal static void ObjectTableVector_SetPasswordRemindDay(COperator* p, uint n) { p->m_nRemindDay = n; }
}
