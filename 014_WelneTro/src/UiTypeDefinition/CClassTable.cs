// The native class table of the name objects (which class derives from which), written in C#.
using System.Collections.Generic;
using WelneTro.UiObject;

public static class CClassTable
{
    /// <summary>
    /// Maps a child class id to its parent class id. Each child has one parent; adding a child
    /// again replaces the earlier parent.
    /// </summary>
    private static readonly Dictionary<int, int> s_Parents = new Dictionary<int, int>();

    static CClassTable()
    {
        // NameObject is the root. Its parent UnKnow is where every upward walk stops.
        Add(UiClassID.NameObject, UiClassID.UnKnow);
        Add(UiClassID.AccessObject, UiClassID.NameObject);
        Add(UiClassID.Container, UiClassID.AccessObject);
        Add(UiClassID.Actor, UiClassID.AccessObject);
        Add(UiClassID.Operator, UiClassID.Actor);
        Add(UiClassID.AdminActor, UiClassID.Operator);
        Add(UiClassID.OperatorGroup, UiClassID.Container);
        Add(UiClassID.SysManagerGroupMJ, UiClassID.OperatorGroup);
        Add(UiClassID.ServiceGroupMJ, UiClassID.OperatorGroup);
        Add(UiClassID.OndutyGroupMJ, UiClassID.OperatorGroup);
        Add(UiClassID.Area, UiClassID.Container);
        Add(UiClassID.AreaGroup, UiClassID.Container);
        Add(UiClassID.SecurityBase, UiClassID.NameObject);
        Add(UiClassID.SecurityObject, UiClassID.SecurityBase);
        Add(UiClassID.SecurityLock, UiClassID.SecurityBase);
        Add(UiClassID.SysSecurity, UiClassID.SecurityLock);
        Add(UiClassID.ServiceSecurity, UiClassID.SecurityLock);
        Add(UiClassID.AppSecurity, UiClassID.SecurityLock);
        Add(UiClassID.Privilege, UiClassID.NameObject);
        Add(UiClassID.PrivilegeClass, UiClassID.Privilege);
        Add(UiClassID.PrivilegeBase, UiClassID.NameObject);
        Add(UiClassID.PrivilegeObject, UiClassID.PrivilegeBase);
        Add(UiClassID.PrivilegeLock, UiClassID.PrivilegeBase);
        Add(UiClassID.ArticleBase, UiClassID.NameObject);
        Add(UiClassID.OptionBase, UiClassID.NameObject);

        // The order of these calls does not matter. Parents are looked up only when a walk runs,
        // so a child may be added before its parent.
        Add(UiClassID.Device, UiClassID.Container);
        foreach (UiClassID id in new UiClassID[] { UiClassID.ComDevice, UiClassID.GeneralDoor, UiClassID.GeneralDevice, UiClassID.VirtualDevice,
            UiClassID.SMSDevice, UiClassID.SNMPDeviceBase, UiClassID.ComDeviceBase, UiClassID.UiOpcDevice, UiClassID.ModbusTcpDeviceBase })
        {
            Add(id, UiClassID.Device);
        }
        Add(UiClassID.DeviceChannel, UiClassID.Container);
        Add(UiClassID.ComChannel, UiClassID.DeviceChannel);
        Add(UiClassID.JF4000Channel, UiClassID.DeviceChannel);
        Add(UiClassID.DevicePoint, UiClassID.AccessObject);
        foreach (UiClassID id in new UiClassID[] { UiClassID.DigitalPoint, UiClassID.AnalogPoint, UiClassID.NumericPoint, UiClassID.FloatPoint,
            UiClassID.DateTimePoint, UiClassID.MultiStatePoint, UiClassID.StringPoint, UiClassID.BinaryPoint, UiClassID.CardNumberPoint,
            UiClassID.DevicePointThirdParty })
        {
            Add(id, UiClassID.DevicePoint);
        }
        foreach (UiClassID id in new UiClassID[] { UiClassID.UiI64NumericPoint, UiClassID.UiU32NumericPoint, UiClassID.UiU64NumericPoint, UiClassID.UiDoublePoint })
        {
            Add(id, UiClassID.NumericPoint);
        }
        Add(UiClassID.DevicePointClass, UiClassID.NameObject);
        Add(UiClassID.AlarmClass, UiClassID.AccessObject);
        Add(UiClassID.AlarmCondition, UiClassID.AccessObject);
        Add(UiClassID.UiDevicePointAlarmCondition, UiClassID.AlarmCondition);
        Add(UiClassID.Linkage, UiClassID.AccessObject);
        Add(UiClassID.LinkageGroup, UiClassID.Container);
        Add(UiClassID.DeviceScheduledTask, UiClassID.AccessObject);
        Add(UiClassID.AlarmTemplate, UiClassID.NameObject);
        Add(UiClassID.UiAlarmFilterWay, UiClassID.NameObject);
        Add(UiClassID.UiAlarmFilterWayByLevel, UiClassID.UiAlarmFilterWay);
        Add(UiClassID.UiAlarmFilterWayByUser, UiClassID.UiAlarmFilterWay);
        Add(UiClassID.UiAlarmFilterWayByType, UiClassID.UiAlarmFilterWay);
        Add(UiClassID.UiServerAlarmEventBlocked, UiClassID.NameObject);
        Add(UiClassID.UiServerAlarmFilter, UiClassID.NameObject);
        Add(UiClassID.AlarmConfirmScheme, UiClassID.NameObject);
        Add(UiClassID.RemoteConfirmScheme, UiClassID.NameObject);
        Add(UiClassID.Scheduling, UiClassID.NameObject);
        foreach (UiClassID id in new UiClassID[] { UiClassID.SchedulingSentAlarm, UiClassID.SchedulingAttendance, UiClassID.SchedulingSystem,
            UiClassID.AttendanceSchedulingObject, UiClassID.PatrolSchedulingObject, UiClassID.AlarmNotifySchedulingObject,
            UiClassID.SchedulingObjectShiftRule, UiClassID.SchedulingObject, UiClassID.DeviceAlarmNotifySchedulingObject })
        {
            Add(id, UiClassID.Scheduling);
        }

        Add(UiClassID.Server, UiClassID.Container);
        foreach (UiClassID id in new UiClassID[] { UiClassID.WorkStation, UiClassID.DvrServer, UiClassID.MediaServer, UiClassID.PhoneServer,
            UiClassID.MediaPlayerMachine, UiClassID.SMSServer, UiClassID.AlarmNotifyServer, UiClassID.UiPatrolServer, UiClassID.UiAttendanceServer,
            UiClassID.GPRSAttendanceServer, UiClassID.IPTalkServer, UiClassID.FaceRecBLTServer, UiClassID.OffPetrolServer,
            UiClassID.EmersonDataInteractiveServer, UiClassID.FaceRecognitionServer, UiClassID.MobilePhoneServer, UiClassID.VehicleIdentificationServer,
            UiClassID.SWTConsumptionServer, UiClassID.SNMPServer, UiClassID.DeviceCollectServer, UiClassID.UiPSBMediaInfoServer,
            UiClassID.UiPostAndTelecommunicationsServer, UiClassID.UiJWTConnectionServer, UiClassID.StreamingMediaStorageServer,
            UiClassID.StreamingMediaServer, UiClassID.InformationServer, UiClassID.InformationScreen, UiClassID.EmailServer,
            UiClassID.VehicleMonitoringServer, UiClassID.WebServer })
        {
            Add(id, UiClassID.Server);
        }
        // ModbusCollectServer derives through DeviceCollectServer, so it sits two levels below
        // Server.
        Add(UiClassID.ModbusCollectServer, UiClassID.DeviceCollectServer);

        Add(UiClassID.FileObject, UiClassID.NameObject);
        Add(UiClassID.FileGroup, UiClassID.Container);
        foreach (UiClassID id in new UiClassID[] { UiClassID.ScreenFormat, UiClassID.SubTitle, UiClassID.MediaPlayList, UiClassID.SoundFileObject,
            UiClassID.CertTemplateFileObject, UiClassID.UiCertTemplateGroupFileObject, UiClassID.MapCustomCellFileObject,
            UiClassID.SimpleMapTemplateFileObject, UiClassID.InformationTemplateObject, UiClassID.InformationItems,
            UiClassID.UiPlanManager, UiClassID.UiPlanFileObject })
        {
            Add(id, UiClassID.FileObject);
        }

        Add(UiClassID.UiAlarm, UiClassID.NameObject);
        Add(UiClassID.LinkageClass, UiClassID.AccessObject);
        Add(UiClassID.LinkageTemplate, UiClassID.AccessObject);
        foreach (UiClassID id in new UiClassID[] { UiClassID.Accumulation, UiClassID.AO, UiClassID.VirtualPoint, UiClassID.CalculatePoint,
            UiClassID.ControlPoint, UiClassID.SvrMonitorPoint, UiClassID.UiOtherState, UiClassID.ResponseMessage })
        {
            Add(id, UiClassID.DevicePoint);
        }
        Add(UiClassID.UiAnalogLimitPoint, UiClassID.AnalogPoint);
        foreach (UiClassID id in new UiClassID[] { UiClassID.DeviceController, UiClassID.AlarmDevice, UiClassID.CID_DEVICE_PASSIVE_DEVICE,
            UiClassID.CID_DeviceAirCondition, UiClassID.CID_DeviceCollector, UiClassID.CID_DevicePDU, UiClassID.DetachDevice,
            UiClassID.Uid12BaseTypCurveDevice, UiClassID._INPUTDEVICE })
        {
            Add(id, UiClassID.Device);
        }
        // RFID_CONTROLLER derives through DeviceController, so GetGradeGap to Device gives 2.
        Add(UiClassID.RFID_CONTROLLER, UiClassID.DeviceController);
        Add(UiClassID.RFID_READER_WRITER, UiClassID.Device);
        Add(UiClassID.DvrChannel, UiClassID.DeviceChannel);
        Add(UiClassID.DevicePointFLOAT, UiClassID.DevicePointClass);
        Add(UiClassID.RootNetworkAlarmClassDefine, UiClassID.AlarmClass);
        Add(UiClassID.NetworkAlarmClass, UiClassID.RootNetworkAlarmClassDefine);
        // AlarmDeviceGroup lies under AreaGroup, not under Device.
        Add(UiClassID.AlarmDeviceGroup, UiClassID.AreaGroup);
        Add(UiClassID.UiProductCheckFile, UiClassID.FileObject);
        Add(UiClassID.UiProjectFile, UiClassID.FileObject);
    }

    private static void Add(UiClassID child, UiClassID parent)
    {
        // This uses the indexer rather than Dictionary.Add, so a duplicate child overwrites the
        // old entry instead of throwing.
        s_Parents[(int)child] = (int)parent;
    }

    /// <summary>
    /// The parent class, or UnKnow for a root or an unknown class.
    /// </summary>
    public static int GetParent(int nChild)
    {
        // Ids that are not in the table fall through to UnKnow, and so does UnKnow itself.
        int nParent;
        if (s_Parents.TryGetValue(nChild, out nParent))
        {
            return nParent;
        }
        return (int)UiClassID.UnKnow;
    }

    /// <summary>
    /// True when nChild is nParent or one of its descendants.
    /// </summary>
    public static bool IsDerivedFrom(int nChild, int nParent)
    {
        return GetGradeGap(nChild, nParent) >= 0;
    }

    /// <summary>
    /// How many levels nChild lies below nParent (0 for the same class), -1 when it does not
    /// derive from it.
    /// </summary>
    public static int GetGradeGap(int nChild, int nParent)
    {
        int nGap = 0;
        // The walk stops before it ever compares against UnKnow. Passing UnKnow as either argument
        // therefore always gives -1. Example: Operator to AccessObject goes Operator (0), Actor
        // (1), AccessObject (2) and returns 2.
        for (int nClass = nChild; nClass != (int)UiClassID.UnKnow; nClass = GetParent(nClass))
        {
            if (nClass == nParent)
            {
                return nGap;
            }
            nGap++;
            // The 64-level cap ends the walk if the table ever holds a cycle such as A to B to A.
            // Any chain deeper than 64 also reports -1.
            if (nGap > 64)
            {
                break;
            }
        }
        return -1;
    }

    public static List<int> GetChildren(int nParent)
    {
        List<int> children = new List<int>();
        // This returns direct children only, so GetChildren(Device) does not include
        // RFID_CONTROLLER. The order follows dictionary enumeration, not the order of the Add
        // calls.
        foreach (KeyValuePair<int, int> pair in s_Parents)
        {
            if (pair.Value == nParent)
            {
                children.Add(pair.Key);
            }
        }
        return children;
    }
}
