// Stands in for the platform server's alarm service: the alarm classes and alarm templates the
// server brings (read from AlarmTemplates.xml beside the program), alarms raised when an uploaded
// point value (0x20021) makes an enabled alarm condition of its device, or a device-point alarm
// condition bound to the point, true (its template's expression with the condition's parameters in
// the {n} placeholders, where Value is the uploaded value), at its alarm class's level, pushed as
// 0xEF001 to the clients that receive alarms (0xEF00D), confirmed (0xEF0E1) and ended (0xEF0E2) by
// a user with a valid password and pushed again, and the alarms not yet handled sent back for a
// history query (0xEF0E3). An alarm is raised once while it is not ended; there is no escalation
// and no clearing by value.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessage;
using WelneTro.UiObject;

namespace WelneTro.UiServer
{
    public partial class UiServerStandIn
    {
        /// <summary>
        /// 报警模板与报警分类的数据文件(在程序目录下)
        /// </summary>
        public const string ALARM_TEMPLATE_FILE = "AlarmTemplates.xml";

        private readonly HashSet<ClientInfo> m_alarmReceivers = new HashSet<ClientInfo>();
        private readonly List<UiAlarm> m_alarms = new List<UiAlarm>();
        private ulong m_maxAlarmId = 0;

        /// <summary>
        /// 把数据文件中的报警分类和报警模板存到服务器对象下
        /// </summary>
        private unsafe void LoadAlarmTemplates()
        {
            string path = Path.Combine(AppContext.BaseDirectory, ALARM_TEMPLATE_FILE);
            if (!File.Exists(path))
            {
                return;
            }
            UiObjectIdentity server = new UiObjectIdentity(UiClassID.Server, TOP_LEVEL_SERVER_NODE_ID);
            foreach (XElement element in XDocument.Load(path).Root.Elements())
            {
                UiNameObject nameObject = UiNameObject.CreateObject(element.Name == "AlarmClass" ? UiClassID.AlarmClass : UiClassID.AlarmTemplate);
                nameObject.Id = (int)element.Attribute("Id");
                nameObject.FullName = (string)element.Attribute("Name");
                nameObject.ServerNO = m_serverNO;
                nameObject.ModifyTime = DateTime.Now;
                UiAlarmTemplate template = nameObject as UiAlarmTemplate;
                if (template != null)
                {
                    template.AlarmClass = (int)element.Attribute("AlarmClass");
                    byte* pTemplate = (byte*)UiNameObject.IntPtrToObjectPtr(template.GetIntPtr());
                    ATL.CString.Set((ATL.CString*)(pTemplate + 0x108), (string)element.Attribute("Expression"));
                }
                else
                {
                    ((UiAlarmClass)nameObject).Level = (int)element.Attribute("Level");
                }
                m_objects[new UiObjectIdentity(nameObject.ObjectClassId, nameObject.Id)] = new StoredObject() { NameObject = nameObject, Parent = server };
            }
        }

        /// <summary>
        /// 上传的点值满足所在设备(或其上层)的报警条件或点绑定的报警条件时产生报警, 报警等级为报警分类的等级
        /// </summary>
        private void RaiseAlarms(List<KeyValuePair<UiDevicePoint, byte[]>> values)
        {
            foreach (KeyValuePair<UiDevicePoint, byte[]> value in values)
            {
                UiDevicePoint point = value.Key;
                foreach (StoredObject stored in new List<StoredObject>(m_objects.Values))
                {
                    UiAlarmCondition condition = stored.NameObject as UiAlarmCondition;
                    if (condition == null || !condition.IsEnable || !(IsDeviceUnder(point.ParentDeviceID, stored.Parent) || point.DevicePointAlarmCondition.Contains(condition.Id))
                        || m_alarms.Exists(a => a.AlarmCondition == condition.Id && a.AlarmSource == point.Id && !a.IsCleared())
                        || !IsConditionMet(condition, point.PointValue))
                    {
                        continue;
                    }
                    UiAlarm alarm = new UiAlarm();
                    alarm.ID = ++m_maxAlarmId;
                    alarm.ServerNO = m_serverNO;
                    alarm.AlarmCondition = condition.Id;
                    alarm.AlarmTemplate = condition.AlarmTemplate;
                    alarm.AlarmClass = condition.GeneratAlarmClass;
                    alarm.AlarmSource = point.Id;
                    alarm.AlarmSourceClass = (int)point.ObjectClassId;
                    alarm.nDeviceID = point.ParentDeviceID;
                    StoredObject alarmClass;
                    alarm.Level = m_objects.TryGetValue(new UiObjectIdentity(UiClassID.AlarmClass, condition.GeneratAlarmClass), out alarmClass) ? ((UiAlarmClass)alarmClass.NameObject).Level : 1;
                    alarm.OccurTime = DateTime.Now;
                    alarm.Desc = string.IsNullOrEmpty(condition.AlarmDesc) ? condition.FullName : condition.AlarmDesc;
                    m_alarms.Add(alarm);
                    AlarmChanged(alarm);
                }
            }
        }

        /// <summary>
        /// 设备是否就是该对象或在它下面
        /// </summary>
        private bool IsDeviceUnder(int deviceID, UiObjectIdentity parent)
        {
            foreach (KeyValuePair<UiObjectIdentity, StoredObject> pair in m_objects)
            {
                if (pair.Key.Id == deviceID && UiNameObject.IsDerivedFrom(pair.Key.ClassId, UiClassID.UiClassID_UiDevice))
                {
                    return SubTree(parent).Contains(pair.Key);
                }
            }
            return false;
        }

        /// <summary>
        /// 条件的模板表达式(参数填入{n})是否成立: 形如 "Value &gt; 30", Value 为上传的值, 比较式按DataTable的表达式计算
        /// </summary>
        private bool IsConditionMet(UiAlarmCondition condition, object pointValue)
        {
            StoredObject stored;
            UiAlarmTemplate template = m_objects.TryGetValue(new UiObjectIdentity(UiClassID.AlarmTemplate, condition.AlarmTemplate), out stored) ? stored.NameObject as UiAlarmTemplate : null;
            double value;
            if (template == null || pointValue == null || !double.TryParse(Convert.ToString(pointValue, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                return false;
            }
            UiParamInfo[] parameters = condition.ConditionParamCollection;
            string expression = Regex.Replace(template.GetExpression() ?? string.Empty, @"{ *(\d+) *}", m =>
            {
                int index = int.Parse(m.Groups[1].Value);
                return index < parameters.Length ? parameters[index].Param : m.Value;
            });
            // 比较交给DataTable的表达式计算(它写不等为<>)
            expression = Regex.Replace(expression, @"\bValue\b", value.ToString("R", CultureInfo.InvariantCulture)).Replace("!=", "<>").Replace("==", "=");
            try
            {
                return Convert.ToBoolean(new DataTable().Compute(expression, null));
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 报警产生或改变: 推送给接收报警的客户端, 并交给报警记录
        /// </summary>
        private void AlarmChanged(UiAlarm alarm)
        {
            foreach (ClientInfo client in new List<ClientInfo>(m_clients.Values))
            {
                if (client.IsLogin && m_alarmReceivers.Contains(client))
                {
                    PushAlarms(client, new List<UiAlarm>() { alarm });
                }
            }
            OnAlarmChanged(alarm);
        }

        private void PushAlarms(ClientInfo client, List<UiAlarm> alarms)
        {
            UiMessageBag push = new UiMessageBag(0x000EF001, m_serverNO);
            push.MessageData.Add(alarms);
            Send(client, push);
        }

        /// <summary>
        /// 0xEF00D: 是否接收事件, 是否接收报警
        /// </summary>
        private void SetAlarmReceiver(ClientInfo client, UiMessageBag bag)
        {
            m_alarmReceivers.Remove(client);
            if ((bool)bag.MessageData[1])
            {
                m_alarmReceivers.Add(client);
            }
            Reply(client, bag, ResponseError.ErrorCode_OK);
        }

        /// <summary>
        /// 0xEF0E1 确认 / 0xEF0E2 结束报警: 报警ID, 用户名, 密码, 描述
        /// </summary>
        private void ConfirmOrEndAlarm(ClientInfo client, UiMessageBag bag)
        {
            string userName = (string)bag.MessageData[1];
            string password;
            if (userName == null || !m_users.TryGetValue(userName, out password) || password != (string)bag.MessageData[2])
            {
                Reply(client, bag, ResponseError.ErrorCode_LoginFailed);
                return;
            }
            UiAlarm alarm = m_alarms.Find(a => a.ID == (ulong)bag.MessageData[0]);
            if (alarm == null)
            {
                Reply(client, bag, ResponseError.ErrorCode_ObjectNotExist);
                return;
            }
            if (bag.Head.CommandID == 0x000EF0E1)
            {
                alarm.Status |= UiAlarm.StatusConfirmed;
                alarm.Confirm = DateTime.Now;
                alarm.ConfirmDes = (string)bag.MessageData[3];
                alarm.Operator = userName;
                alarm.OperatorID = new List<string>(m_users.Keys).IndexOf(userName) + 1;
            }
            else
            {
                alarm.Status |= UiAlarm.StatusCleared;
                alarm.ClearTime = DateTime.Now;
            }
            AlarmChanged(alarm);
            Reply(client, bag, ResponseError.ErrorCode_OK);
        }

        /// <summary>
        /// 0xEF0E3: 未处理完的报警(最多所要的条数), 以0xEF001发给请求的客户端
        /// </summary>
        private void SendHistoryAlarms(ClientInfo client, UiMessageBag bag)
        {
            List<UiAlarm> alarms = m_alarms.FindAll(a => !(a.IsConfirmed() && a.IsCleared()));
            int maxCount = Math.Max((int)bag.MessageData[2], 0);
            Reply(client, bag, ResponseError.ErrorCode_OK);
            PushAlarms(client, alarms.GetRange(Math.Max(alarms.Count - maxCount, 0), Math.Min(alarms.Count, maxCount)));
        }
    }
}
