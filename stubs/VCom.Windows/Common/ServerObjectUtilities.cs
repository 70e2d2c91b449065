// Stand-in for the maker's VCom.Windows library (outside code that can't be had):
// AlarmDataUtility, DevicePointClassUtility and AlarmFilterWayUtility - per-server caches of alarm
// classes and templates, device-point classes and alarm filter schemes. Each list is fetched from
// the server of that machine code (found among ServerManager.GlobalServerManager's connections,
// command 12) and kept current from the server's add, delete and change notices.
using System;
using System.Collections.Generic;
using System.Linq;
using SyvoRo.Data;
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessage;
using WelneTro.UiObject;

namespace VCom.Windows
{
    /// <summary>A cached object that was added, deleted or changed on a server.</summary>
    public class ObjectInfoChangeArgs : EventArgs
    {
        public ObjectInfoChangeArgs(string machineCode, UiNameObject nameObject)
        {
            MachineCode = machineCode;
            NameObject = nameObject;
        }

        public string MachineCode { get; private set; }
        public UiNameObject NameObject { get; private set; }
    }

    /// <summary>The objects of some classes per server, with notices of their changes.</summary>
    public class ServerObjectCache
    {
        readonly UiClassID[] m_ClassIds;
        readonly object m_Lock = new object();
        readonly Dictionary<string, List<UiNameObject>> m_Objects = new Dictionary<string, List<UiNameObject>>();
        readonly HashSet<UiServerTcpCommunication> m_Watched = new HashSet<UiServerTcpCommunication>();

        public ServerObjectCache(params UiClassID[] classIds)
        {
            m_ClassIds = classIds;
        }

        public event EventHandler<ObjectInfoChangeArgs> Added;
        public event EventHandler<ObjectInfoChangeArgs> Deleted;
        public event EventHandler<ObjectInfoChangeArgs> Changed;

        /// <summary>The open connection to the server of that machine code; null when there is none.</summary>
        public static UiServerTcpCommunication FindCommunication(string machineCode)
        {
            ServerManager manager = ServerManager.GlobalServerManager;
            if (manager == null || manager.Communications == null)
            {
                return null;
            }
            return manager.Communications.FirstOrDefault(c => c != null && c.IsOpen && c.RemoteStringMachineCode == machineCode);
        }

        /// <summary>The server's objects, fetched the first time; null when the server can't be reached.</summary>
        public List<UiNameObject> GetList(string machineCode)
        {
            lock (m_Lock)
            {
                List<UiNameObject> list;
                if (machineCode != null && m_Objects.TryGetValue(machineCode, out list))
                {
                    return new List<UiNameObject>(list);
                }
            }
            UiServerTcpCommunication communication = FindCommunication(machineCode);
            if (communication == null)
            {
                return null;
            }
            List<UiNameObject> objects = new List<UiNameObject>();
            foreach (UiClassID classId in m_ClassIds)
            {
                UiMessageBag bag = new UiMessageBag(12, communication.TopLevelServerNO);
                bag.MessageData.Add((int)UiObjectSaveMode.ObjectSaveDataMaskAll);
                bag.MessageData.Add(classId);
                bag.MessageData.Add(true);
                bag.MessageData.Add(communication.TopLevelServerNO);
                UiMessageBag response = communication.SendMessageBagWait(bag);
                if (response == null || ResultCodeEnumJudgeHelper.IsFailed(response.Head.ErrorCode))
                {
                    return null;
                }
                List<UiNameObject> part = response.MessageData.Count > 6 ? response.MessageData[6] as List<UiNameObject> : null;
                if (part != null)
                {
                    objects.AddRange(part);
                }
            }
            lock (m_Lock)
            {
                m_Objects[machineCode] = objects;
                if (m_Watched.Add(communication))
                {
                    communication.MessageBagReceived += Communication_MessageBagReceived;
                }
                return new List<UiNameObject>(objects);
            }
        }

        /// <summary>The server's object of that id; null when there is none.</summary>
        public UiNameObject Get(string machineCode, int id)
        {
            List<UiNameObject> list = GetList(machineCode);
            return list == null ? null : list.FirstOrDefault(o => o.Id == id);
        }

        bool IsCached(UiClassID classId)
        {
            return m_ClassIds.Any(c => c == classId || UiNameObject.IsDerivedFrom(classId, c));
        }

        void Communication_MessageBagReceived(object sender, MessageBagEventArgs e)
        {
            string machineCode = e.Communication.RemoteStringMachineCode;
            List<object> data = e.MessageBag.MessageData;
            UiNameObject nameObject = null;
            EventHandler<ObjectInfoChangeArgs> handler = null;
            lock (m_Lock)
            {
                List<UiNameObject> list;
                if (machineCode == null || !m_Objects.TryGetValue(machineCode, out list))
                {
                    return;
                }
                switch (e.MessageBag.Head.CommandID)
                {
                    case 0xF001:
                        nameObject = data.Count > 1 ? data[1] as UiNameObject : null;
                        if (nameObject != null && IsCached(nameObject.ObjectClassId))
                        {
                            list.RemoveAll(o => o.Id == nameObject.Id && o.ObjectClassId == nameObject.ObjectClassId);
                            list.Add(nameObject);
                            handler = Added;
                        }
                        break;
                    case 0xF003:
                        if (data.Count > 0 && data[0] is UiObjectIdentity)
                        {
                            UiObjectIdentity identity = (UiObjectIdentity)data[0];
                            nameObject = list.FirstOrDefault(o => o.Id == identity.Id && o.ObjectClassId == identity.ClassId);
                            if (nameObject != null)
                            {
                                list.Remove(nameObject);
                                handler = Deleted;
                            }
                        }
                        break;
                    case 0xF004:
                        nameObject = data.Count > 2 ? data[2] as UiNameObject : null;
                        if (nameObject != null && IsCached(nameObject.ObjectClassId))
                        {
                            int index = list.FindIndex(o => o.Id == nameObject.Id && o.ObjectClassId == nameObject.ObjectClassId);
                            if (index >= 0)
                            {
                                list[index] = nameObject;
                                handler = Changed;
                            }
                        }
                        break;
                }
            }
            if (handler != null)
            {
                handler(this, new ObjectInfoChangeArgs(machineCode, nameObject));
            }
        }
    }

    public class AlarmDataUtility
    {
        static readonly AlarmDataUtility s_Singleton = new AlarmDataUtility();
        readonly ServerObjectCache m_AlarmClasses = new ServerObjectCache(UiClassID.AlarmClass);
        readonly ServerObjectCache m_AlarmTemplates = new ServerObjectCache(UiClassID.AlarmTemplate);

        public static AlarmDataUtility Singleton
        {
            get { return s_Singleton; }
        }

        public AlarmDataUtility()
        {
            m_AlarmClasses.Added += (s, e) => Raise(AddedAlarm, e);
            m_AlarmClasses.Deleted += (s, e) => Raise(DeletedAlarm, e);
            m_AlarmClasses.Changed += (s, e) => Raise(AlarmInfoChanged, e);
        }

        public event EventHandler<ObjectInfoChangeArgs> AddedAlarm;
        public event EventHandler<ObjectInfoChangeArgs> DeletedAlarm;
        public event EventHandler<ObjectInfoChangeArgs> AlarmInfoChanged;

        void Raise(EventHandler<ObjectInfoChangeArgs> handler, ObjectInfoChangeArgs e)
        {
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public string GetMachineCode(UiServerTcpCommunication communication)
        {
            return communication == null ? null : communication.RemoteStringMachineCode;
        }

        /// <summary>The server's alarm classes (null when it can't be reached), handed to the callback.</summary>
        public void GetAlarmClassList(string machineCode, Action<List<UiAlarmClass>> callback)
        {
            List<UiNameObject> list = m_AlarmClasses.GetList(machineCode);
            if (callback != null)
            {
                callback(list == null ? null : list.OfType<UiAlarmClass>().ToList());
            }
        }

        public UiAlarmClass GetAlarmClass(string machineCode, int alarmClassId)
        {
            return m_AlarmClasses.Get(machineCode, alarmClassId) as UiAlarmClass;
        }

        /// <summary>Fetches the alarm classes of every connected server in the background.</summary>
        public void GetAllAlarmClassLater()
        {
            ServerManager manager = ServerManager.GlobalServerManager;
            if (manager == null || manager.Communications == null)
            {
                return;
            }
            foreach (UiServerTcpCommunication communication in manager.Communications.ToList())
            {
                string machineCode = communication.RemoteStringMachineCode;
                System.Threading.ThreadPool.QueueUserWorkItem(o => m_AlarmClasses.GetList(machineCode));
            }
        }

        public void GetAlarmTemplateList(string machineCode, Action<List<UiAlarmTemplate>> callback)
        {
            List<UiNameObject> list = m_AlarmTemplates.GetList(machineCode);
            if (callback != null)
            {
                callback(list == null ? null : list.OfType<UiAlarmTemplate>().ToList());
            }
        }
    }

    public class DevicePointClassUtility
    {
        static readonly DevicePointClassUtility s_Singleton = new DevicePointClassUtility();
        readonly ServerObjectCache m_Classes = new ServerObjectCache(UiClassID.DevicePointClass);

        public static DevicePointClassUtility Singleton
        {
            get { return s_Singleton; }
        }

        public DevicePointClassUtility()
        {
            m_Classes.Added += (s, e) => Raise(DevicePointClassAdded, e);
            m_Classes.Deleted += (s, e) => Raise(DevicePointClassDeleted, e);
            m_Classes.Changed += (s, e) => Raise(DevicePointClassChanged, e);
        }

        public event EventHandler<ObjectInfoChangeArgs> DevicePointClassAdded;
        public event EventHandler<ObjectInfoChangeArgs> DevicePointClassDeleted;
        public event EventHandler<ObjectInfoChangeArgs> DevicePointClassChanged;

        void Raise(EventHandler<ObjectInfoChangeArgs> handler, ObjectInfoChangeArgs e)
        {
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>The server's device-point classes; null when it can't be reached.</summary>
        public List<UiDevicePointClass> GetDevicePointClassList(string machineCode)
        {
            List<UiNameObject> list = m_Classes.GetList(machineCode);
            return list == null ? null : list.OfType<UiDevicePointClass>().ToList();
        }

        public UiDevicePointClass GetDevicePointClass(string machineCode, int devicePointClassId)
        {
            return m_Classes.Get(machineCode, devicePointClassId) as UiDevicePointClass;
        }
    }

    public class AlarmFilterWayUtility
    {
        static readonly AlarmFilterWayUtility s_Singleton = new AlarmFilterWayUtility();
        readonly ServerObjectCache m_Ways = new ServerObjectCache(UiClassID.UiAlarmFilterWay);

        public static AlarmFilterWayUtility Singleton
        {
            get { return s_Singleton; }
        }

        public AlarmFilterWayUtility()
        {
            m_Ways.Added += (s, e) => Raise(AlarmFilterWayAdded, e);
            m_Ways.Deleted += (s, e) => Raise(AlarmFilterWayDeleted, e);
            m_Ways.Changed += (s, e) => Raise(AlarmFilterWayChanged, e);
        }

        public event EventHandler<ObjectInfoChangeArgs> AlarmFilterWayAdded;
        public event EventHandler<ObjectInfoChangeArgs> AlarmFilterWayDeleted;
        public event EventHandler<ObjectInfoChangeArgs> AlarmFilterWayChanged;

        void Raise(EventHandler<ObjectInfoChangeArgs> handler, ObjectInfoChangeArgs e)
        {
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>The server's alarm filter schemes; null when it can't be reached.</summary>
        public List<UiAlarmFilterWay> GetAlarmFilterWayList(string machineCode)
        {
            List<UiNameObject> list = m_Ways.GetList(machineCode);
            return list == null ? null : list.OfType<UiAlarmFilterWay>().ToList();
        }

        public UiAlarmFilterWay GetAlarmFilterWay(string machineCode, int id)
        {
            return m_Ways.Get(machineCode, id) as UiAlarmFilterWay;
        }
    }
}
