/*
 * Turns a collection of linkage rules into one display string for a one-way WPF binding. Each
 * rule's control point is a device ID and an object ID joined by an underscore, and it is resolved
 * against the device tree of the most recently added server communication. Each rule is then
 * rendered as a sentence giving the trigger value, the delay in milliseconds, the resolved point
 * and the value to set. The sentences are joined with the 、 separator.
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
    /// 联动转换器
    /// </summary>
    public class LinkageConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string StringLinkage = "";

            if (value != null)
            {
                try
                {
                    // Any other value type yields null here, and the converter returns an empty
                    // string.
                    ObservableCollection<LinkageInfo> linkages = value as ObservableCollection<LinkageInfo>;
                    if (linkages != null)
                    {
                        foreach (LinkageInfo linkage in linkages)
                        {
                            string StringControlText = "";
                            // Only the first two parts are used: "12_5" gives device 12 and object
                            // 5, "12_5_7" ignores the 7, and "12" alone leaves the point text
                            // empty.
                            string[] strArray = linkage.ControlPoint.Split('_');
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
                                        // The last entry of the communications list supplies the
                                        // top-level server node under which the device ID is
                                        // looked up.
                                        mServerIdentifyInfo = communications[communications.Count - 1];
                                    }

                                    if (mServerIdentifyInfo != null)
                                    {
                                        UiTreeDataNode mBusinessDeviceNode = ServerManager.GlobalServerManager.TreeData.GetDeviceNode(mServerIdentifyInfo.TopLevelServerNodeID, nDeviceID);
                                        if (mBusinessDeviceNode != null)
                                        {
                                            /// 点 
                                            StringControlText = string.Format("{0}-{1}", mBusinessDeviceNode.ObjectInfo.FullName, nObjectID);
                                        }
                                    }
                                }
                            }


                            // The sentence is built even when the point could not be resolved, so
                            // an unknown point shows as empty brackets rather than dropping the
                            // rule.
                            StringControlText = string.Format("当点值为{0}时，延时{1}毫秒后控制[{2}]的点值为{3}", linkage.PointValue, linkage.DelayTime,
                                StringControlText, linkage.ControlPointValue);

                            // Each sentence is non-empty, so the separator goes between entries
                            // and never before the first.
                            if (!string.IsNullOrWhiteSpace(StringLinkage))
                            {
                                StringLinkage += "、";
                            }

                            StringLinkage += StringControlText;
                        }

                   
                    }
                }
                catch (System.Exception e)
                {
                    // An exception, for example from a null control point, is logged, and the text
                    // joined so far is still returned.
                    TestHelper.OutputMsg(e.ToString(), true);
                }
            }

            return StringLinkage;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
