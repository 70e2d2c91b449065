/*
 * Maps a request type to an ActionBase by looking up a class name in HttpAction.Instance.Actions
 * and instantiating that class by reflection from the executing assembly, within the
 * SyvoRo.ModbusCollectionServer namespace. Any failure is logged and gives null, and ErrorCode
 * supplies the OK/Failed result codes used by the actions.
 */
using System;
using WelneTro;
using WelneTro.Common;

namespace SyvoRo.ModbusCollectionServer
{
    public class ActionFactory
    {
        public static ActionBase CreateAction(string type)
        {
            ActionBase action = null;
            string actionName = string.Empty;



            // A missing key, a blank class name, an instance that is not an ActionBase, or a
            // construction exception all leave action null, so callers must check the result.
            if (HttpAction.Instance.Actions.TryGetValue(type, out actionName))
            {
                if (!string.IsNullOrWhiteSpace(actionName))
                {
                    var assembly = System.Reflection.Assembly.GetExecutingAssembly();
                    if (assembly != null)
                    {
                        try
                        {
                            // For example, a class name "OpenDoorAction" is resolved as
                            // "SyvoRo.ModbusCollectionServer.OpenDoorAction"; CreateInstance
                            // returns null when no such type exists.
                            var ob = assembly.CreateInstance("SyvoRo.ModbusCollectionServer." + actionName);
                            if (ob != null&&ob is ActionBase)
                            {
                                action = ob as ActionBase;
                            }
                            else
                            {
                                TestHelper.OutputMsg(string.Format("未能创建实例类型{0}", actionName),true);
                            }
                        }
                        catch (System.Exception e)
                        {
                            TestHelper.OutputMsg(string.Format("初始化类型{0}失败，原因：{1}", actionName, e.Message),true);
                        }
                    }
                }
                else
                {
                    TestHelper.OutputMsg(string.Format("{0}类型未找到", type),true);
                }
            }
            else
            {
                TestHelper.OutputMsg(string.Format("{0}方法未实现", type),true);
            }

            return action;
        }
    }

    public enum ErrorCode
    {
        OK = 0,
        Failed = 1
    }
}
