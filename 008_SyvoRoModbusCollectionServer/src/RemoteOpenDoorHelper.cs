/*
 * Persists the remote open-door settings to Config/HttpServerConfig.xml under the application base
 * directory and reads them back. SaveConfig writes a Config root holding Enabled, Port and a Doors
 * list, where each Item carries its name, control type and point as attributes, plus Linkage and
 * StatusPoint children. LoadConfig reads the same layout into a fresh OpenDoorConfig. The two
 * methods share only the file path and the element and attribute names, so a rename must be made
 * in both. Access goes through the Single instance.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using WelneTro;

namespace SyvoRo.ModbusCollectionServer
{
    public class RemoteOpenDoorHelper
    {
        /// <summary>
        /// Created on the first read of Single and then reused for the rest of the process.
        /// </summary>
        private static RemoteOpenDoorHelper s_Single;
        public static RemoteOpenDoorHelper Single
        {
            get
            {
                if (s_Single == null)
                {
                    s_Single = new RemoteOpenDoorHelper();
                }
                return s_Single;
            }
        }

        /// <summary>
        /// Private, so Single is the only way to obtain an instance.
        /// </summary>
        private RemoteOpenDoorHelper()
        {

        }

        public bool SaveConfig(OpenDoorConfig config)
        {
            bool bOK = false;
            try
            {
                // The Config folder is not created here; if it is absent, the save throws, the
                // error is logged, and the method returns false.
                string ConfigFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config",
                    "HttpServerConfig.xml");
                XElement root = new XElement("Config");

                XElement element = new XElement("Enabled");
                // bool.ToString writes True or False, which Convert.ToBoolean in LoadConfig
                // accepts.
                element.Value = config.OpenDoorEnabled.ToString();
                root.Add(element);

                element = new XElement("Port");
                element.Value = config.Port.ToString();
                root.Add(element);

                XElement doors = new XElement("Doors");
                foreach (OpenDoorPointInfo info in config.OpenDoorPointInfoList)
                {
                    XElement door = new XElement("Item");
                    door.SetAttributeValue("Name", info.Name);
                    door.SetAttributeValue("ControlType", info.ControlType);
                    door.SetAttributeValue("Point", info.OpenDoorPoint);
                    // The item is attached before its children are added, and XElement keeps the
                    // reference, so the linkages and status points still end up inside it.
                    doors.Add(door);

                    foreach (LinkageInfo linkage in info.LinkageInfoList)
                    {
                        XElement linkageTag = new XElement("Linkage");
                        linkageTag.SetAttributeValue("PointValue", linkage.PointValue);
                        linkageTag.SetAttributeValue("DelayTime", linkage.DelayTime);
                        linkageTag.SetAttributeValue("ControlPoint", linkage.ControlPoint);
                        linkageTag.SetAttributeValue("ControlPointValue", linkage.ControlPointValue);
                        door.Add(linkageTag);
                    }

                    foreach (StatusPointInfo StatusPointTag in info.StatusPointList)
                    {
                        XElement point = new XElement("StatusPoint");
                        point.SetAttributeValue("Name", StatusPointTag.Name);
                        point.SetAttributeValue("StatusPoint", StatusPointTag.StatusPoint);
                        point.SetAttributeValue("Unit", StatusPointTag.Unit);
                        point.SetAttributeValue("ValueDesc", StatusPointTag.ValueDesc);
                        door.Add(point);
                    }
                }

                root.Add(doors);

                // Save replaces the whole file, so anything not in config is no longer on disk
                // afterwards.
                root.Save(ConfigFilePath);

                bOK = true;
            }
            catch (System.Exception e)
            {
                // Any failure is logged and reported only through the false return value.
                TestHelper.OutputMsg(e.ToString(), true);
            }

            return bOK;
        }

        public OpenDoorConfig LoadConfig()
        {
            // Starts from whatever the OpenDoorConfig constructor sets, so a missing file or a
            // missing Enabled or Port element leaves those values in place.
            OpenDoorConfig config = new OpenDoorConfig();
            try
            {
                string ConfigFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "HttpServerConfig.xml");
                if (File.Exists(ConfigFilePath))
                {
                    XElement root = XElement.Load(ConfigFilePath);

                    XElement element = root.Element("Enabled");
                    if (element != null)
                    {
                        config.OpenDoorEnabled = Convert.ToBoolean(element.Value);
                    }

                    element = root.Element("Port");
                    if (element != null)
                    {
                        config.Port = Convert.ToInt32(element.Value);
                    }

                    element = root.Element("Doors");
                    if (element != null)
                    {
                        foreach (XElement e in element.Elements("Item"))
                        {
                            // Name and Point are required; if either is missing, the resulting
                            // exception stops loading, and the doors read so far are returned.
                            string name = e.Attribute("Name").Value;
                            string point = e.Attribute("Point").Value;
                            int controlType = 0;
                            if (e.Attribute("ControlType") != null)
                            {
                                // ControlType is optional; a missing or non-numeric value gives 0.
                                Int32.TryParse(e.Attribute("ControlType").Value, out controlType);
                            }

                            var info = new OpenDoorPointInfo();
                            info.Name = name;
                            info.ControlType = controlType;
                            info.OpenDoorPoint = point;
                            // The door is added before its children are read. A bad Linkage or
                            // StatusPoint attribute therefore still leaves this door in the list,
                            // holding only the children read before the error.
                            config.OpenDoorPointInfoList.Add(info);

                            /// 子元素（联动设置）
                            foreach (XElement innerElement in e.Elements("Linkage"))
                            {
                                LinkageInfo linkageInfo = new LinkageInfo();
                                // All four linkage attributes are required, and the three numeric
                                // ones must parse as integers; otherwise loading stops at this
                                // point.
                                linkageInfo.PointValue = Convert.ToInt32(innerElement.Attribute("PointValue").Value);
                                linkageInfo.DelayTime = Convert.ToInt32(innerElement.Attribute("DelayTime").Value);
                                linkageInfo.ControlPoint = innerElement.Attribute("ControlPoint").Value;
                                linkageInfo.ControlPointValue = Convert.ToInt32(innerElement.Attribute("ControlPointValue").Value);
                                info.LinkageInfoList.Add(linkageInfo);
                            }

                            /// 子元素（状态检测点）
                            foreach (XElement innerElement in e.Elements("StatusPoint"))
                            {
                                StatusPointInfo point1 = new StatusPointInfo();
                                // Unit and ValueDesc are optional and stay null when absent, since
                                // SaveConfig omits an attribute whose value is null.
                                point1.Name = innerElement.Attribute("Name").Value;
                                point1.StatusPoint = innerElement.Attribute("StatusPoint").Value;
                                point1.Unit = (string)innerElement.Attribute("Unit");
                                point1.ValueDesc = (string)innerElement.Attribute("ValueDesc");
                                info.StatusPointList.Add(point1);
                            }

                           
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // The caller always gets a config object, possibly only partly filled, and never
                // null.
                TestHelper.OutputMsg(e.ToString(), true);
            }

            return config;
        }
    }
}
