/*
 * Turns a collection of status check points into one display string for a one-way WPF binding.
 * Each point's identifier is a device ID and an object ID joined by an underscore. It is resolved
 * to the device's full name in the tree of the last server communication. Each entry is shown as
 * the point's name, a full-width colon and that device-object text. Entries are joined with the 、
 * separator.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Data;
using SyvoRo.Data;
using WelneTro;
using WelneTro.Tree;

namespace SyvoRo.ModbusCollectionServer
{
    /// <summary>
    /// 状态检测点转换器
    /// </summary>
    public class StatusPointConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string StringStatusPoint = "";

            if (value != null)
            {
                try
                {
                    // A value of another type leaves this null, and the empty string is returned.
                    ObservableCollection<StatusPointInfo> StatusPoints = value as ObservableCollection<StatusPointInfo>;
                    if (StatusPoints != null)
                    {
                        foreach (StatusPointInfo SP in StatusPoints)
                        {
                            string StringPointText = "";
                            // "3_17" becomes device 3 and object 17, shown as the device's full
                            // name followed by -17. Parts after the second are ignored, and a
                            // value without an underscore leaves the text empty.
                            string[] strArray = SP.StatusPoint.Split('_');
                            if (strArray.Length > 1)
                            {
                                int nDeviceID = 0;
                                int nObjectID = 0;

                                if (Int32.TryParse(strArray[0], out nDeviceID) && Int32.TryParse(strArray[1], out nObjectID))
                                {
                                    /// 设备
                                    WelneTro.UiMessage.UiServerTcpCommunication mServerIdentifyInfo = null;
                                    List<WelneTro.UiMessage.UiServerTcpCommunication> communications =
                                        ServerManager.GlobalServerManager.Communications;
                                    if (communications != null && communications.Count > 0)
                                    {
                                        // The lookup uses the top-level server node of the newest
                                        // communication, so points are always resolved against
                                        // that one server's tree.
                                        mServerIdentifyInfo = communications[communications.Count - 1];
                                    }

                                    if (mServerIdentifyInfo != null)
                                    {
                                        UiTreeDataNode mBusinessDeviceNode = ServerManager.GlobalServerManager.TreeData.GetDeviceNode(mServerIdentifyInfo.TopLevelServerNodeID, nDeviceID);
                                        if (mBusinessDeviceNode != null)
                                        {
                                            /// 点 
                                            StringPointText = string.Format("{0}-{1}", mBusinessDeviceNode.ObjectInfo.FullName, nObjectID);
                                        }
                                    }
                                }
                            }

                            // An unresolved point still produces an entry with its name and
                            // nothing after the colon, so unresolved points stay visible in the
                            // list.
                            StringPointText = string.Format("{0}：{1}",SP.Name, StringPointText);

                            // The separator is added only once text exists, so it falls between
                            // entries and never before the first.
                            if (!string.IsNullOrWhiteSpace(StringStatusPoint))
                            {
                                StringStatusPoint += "、";
                            }

                            StringStatusPoint += StringPointText;
                        }


                        
                    }
                }
                catch (System.Exception e)
                {
                    // If a point's identifier is null, Split throws; the error is logged, and the
                    // entries joined before it are returned.
                    TestHelper.OutputMsg(e.ToString(), true);
                }
            }

            return StringStatusPoint;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
