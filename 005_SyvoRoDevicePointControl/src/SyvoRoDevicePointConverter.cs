/*
 * Turns a numeric point's raw integer into display text according to its display format, starting
 * from the decimal string. The IP, model, baud-rate and version formats replace that text. Any
 * other format, or any exception during conversion, keeps the decimal string.
 */
using SyvoRo.DevicePointConverterLib;
using System;
using System.Collections.Generic;
using VCom.Windows;
using VCom.Windows.Common;

namespace SyvoRo.DevicePointControl
{
    /// <summary>
    /// 点值转换类
    /// </summary>
    public class SyvoRoDevicePointConverter
    {
        public string GetNumericPointString(int devicePointValue,int devicePointType)
        {
            string result = devicePointValue.ToString();
            try
            {
                DevicePointDisplayFormat showType = (DevicePointDisplayFormat)devicePointType;
                switch (showType)
                {
                    case DevicePointDisplayFormat.IP:
                        result = DeviceDataParse.UIntToIPString((uint)devicePointValue);
                        break;

                    case DevicePointDisplayFormat.Model:
                        string value = DeviceModelManager.Single.GetDeviceModelString(devicePointValue);
                        //下拉框数据采用设备ID/模块ID 
                        if (!String.IsNullOrEmpty(value) && value != devicePointValue.ToString())
                        {
                            // A model name equal to the raw number counts as no name, so the
                            // sub-device model table is tried next.
                            result = value;
                        }
                        else
                        {
                            result = DeviceModelManager.Single.GetSubDeviceModelString(devicePointValue);
                        }
                        
                        break;

                    case DevicePointDisplayFormat.BaudRate:
                        // Only values under 10 are treated as baud-rate codes and replaced by the
                        // text paired with that key; larger values such as 9600 stay as the
                        // number.
                        if (devicePointValue < 10)
                        {
                            List<KeyValuePair<int, string>> kvList = SerialPortCommonManager.Single.GetBaudrateCodeList();
                            foreach (var kv in kvList)
                            {
                                if (kv.Key == devicePointValue)
                                {
                                    result = kv.Value;
                                    break;
                                }
                            }
                        }
                        break;

                    case DevicePointDisplayFormat.Version:
                        // Convert.ToUInt16 throws for values outside 0 to 65535, and the catch
                        // then leaves the decimal string.
                        result = DeviceDataParse.UShortToVersionString(Convert.ToUInt16(devicePointValue.ToString()));
                        break;
                    default:
                        break;
                }
            }
            catch
            { 
            }

            return result;
        }
    }
}
