/*
 * Turns a device point value into display text by loading a converter type from a DLL in the
 * application's base directory and calling its GetNumericPointString through reflection. The
 * created instance is cached in a static field, and any failure leaves the plain decimal value as
 * the result.
 */
using System;
using System.Reflection;

namespace SyvoRo.DevicePointConverterLib
{
    public enum DevicePointDisplayFormat : int
    {
        Default = 0,
        IP,
        Model,
        Version,
        BaudRate
    }

    public class DevicePointConverter
    {
        /// <summary>
        /// Stays null until an instance is created, so each call retries the load until one
        /// succeeds.
        /// </summary>
        private static object s_DevicePointConverter = null;

        public static string GetNumericPointString(int devicePointValue, int devicePointType)
        {
            // Fallback text, e.g. 42 gives "42", returned when the external converter yields
            // nothing.
            string result = devicePointValue.ToString();

            try
            {
                if (s_DevicePointConverter == null)
                {
                    Assembly asm = Assembly.LoadFile(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"SyvoRo.DevicePointControl.dll"));
                    if (asm != null)
                    {
                        object oDevicePointConverter = asm.CreateInstance("SyvoRo.DevicePointControl.SyvoRoDevicePointConverter");
                        if (oDevicePointConverter != null)
                        {
                            s_DevicePointConverter = oDevicePointConverter;
                        }
                    }
                }

                if (s_DevicePointConverter != null)
                {
                    MethodInfo methodInfo = s_DevicePointConverter.GetType().GetMethod("GetNumericPointString");
                    if (methodInfo != null)
                    {
                        // A signature mismatch throws, and the empty catch keeps the fallback
                        // text.
                        object oResult = methodInfo.Invoke(s_DevicePointConverter, new object[] { devicePointValue, devicePointType });
                        if (oResult != null)
                        {
                            result = oResult.ToString();
                        }
                    }
                }
            }
            catch
            {
            }

            return result;
        }
    }
}
