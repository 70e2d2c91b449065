/*
 * Turns an open-door point string such as "12_5" into a bracketed device name followed by the
 * object ID, for display in a one-way WPF binding. The device ID is looked up in the tree under
 * the top-level server node of the last server communication. Any value that cannot be parsed or
 * resolved shows as an empty string.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using SyvoRo.Data;
using WelneTro;
using WelneTro.Tree;

namespace SyvoRo.ModbusCollectionServer
{
    /// <summary>
    /// 远程开门点转换器
    /// </summary>
    public class OpenDoorPointConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string StringDevicePoint = "";

            if (value != null)
            {
                try
                {
                    // Only the first two underscore-separated parts count, so "12_5_9" still gives
                    // device 12 and object 5. A value with no underscore, or with a non-numeric
                    // part, leaves the result empty.
                    string[] strArray = value.ToString().Split('_');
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
                                // The newest communication entry decides which server's device
                                // tree is searched, so the result can change as communications are
                                // added.
                                mServerIdentifyInfo = communications[communications.Count - 1];
                            }

                            if (mServerIdentifyInfo != null)
                            {
                                UiTreeDataNode mBusinessDeviceNode = ServerManager.GlobalServerManager.TreeData.GetDeviceNode(mServerIdentifyInfo.TopLevelServerNodeID, nDeviceID);
                                if (mBusinessDeviceNode != null)
                                {
                                    /// 点 
                                    StringDevicePoint = string.Format("[{0}]-{1}", mBusinessDeviceNode.ObjectInfo.FullName, nObjectID);
                                }
                            }
                        }

                      
                    }
                
                }
                catch (System.Exception e)
                {
                    // Errors are logged, and the converter falls back to the empty string set at
                    // the start.
                    TestHelper.OutputMsg(e.ToString(), true);
                }
            }

            return StringDevicePoint;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
