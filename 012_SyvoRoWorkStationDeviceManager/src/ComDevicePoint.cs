/*
 * Two static helpers for device points. FormatDescription turns text such as "1,On;0,Off" into a
 * dictionary keyed by integer. ChangePro uses reflection to copy every writable property except Id
 * from a new point onto an existing one, but only where the values differ. The helpers share no
 * state.
 */
using System;
using System.Collections.Generic;
using WelneTro.UiObject;
using System.Reflection;

namespace SyvoRo.WorkStation.DeviceManager
{
    public class ComDevicePoint
    {
        /// <summary>
        /// 描述内容格式化
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static Dictionary<int, string> FormatDescription(string data)
        {
            // The dictionary is returned empty for null or whitespace input. Because the catch
            // below swallows every exception, a bad pair stops parsing and the caller gets
            // whatever entries were added before it.
            Dictionary<int, string> returnValue = new Dictionary<int, string>();
            if (string.IsNullOrWhiteSpace(data)) return returnValue;
            try
            {
                if (data.IndexOf(";") != -1)
                {
                    // For example, "1,On;0,Off" gives {1:"On", 0:"Off"}. With a trailing ";" the
                    // last item is empty, so int.Parse throws and only the earlier entries are
                    // kept. A repeated key also stops parsing, because Add throws.
                    foreach (var varItem in data.Split(';'))
                    {
                        string[] temp = varItem.Split(',');
                        returnValue.Add(int.Parse(temp[0]), temp[1]);
                    }
                }
                else
                {
                    string[] temp = data.Split(',');
                    // Without a ";" the whole text is one pair, and anything after a second comma
                    // is ignored.
                    returnValue.Add(int.Parse(temp[0]), temp[1]);
                }
            }
            catch
            {
            }
            return returnValue;
        }

        /// <summary>
        /// 遍历两个对象属性的差异，将差异的属性替换到原始对象
        /// </summary>
        /// <param name="oldPoint">原始对象</param>
        /// <param name="newPoint">被复制对象</param>
        /// <returns></returns>
        public static UiDevicePoint ChangePro(UiDevicePoint oldPoint, UiDevicePoint newPoint)
        {
            if (oldPoint != null && newPoint != null)
            {
                foreach (PropertyInfo pInfo in oldPoint.GetType().GetProperties())
                {
                    // Properties are read from oldPoint's runtime type, and Id is never
                    // overwritten.
                    if (pInfo.CanWrite && pInfo.Name != "Id")
                    {
                        object oldValue = pInfo.GetValue(oldPoint, null);   //获取原始对象对应属性的值
                        object newValue = pInfo.GetValue(newPoint, null);   //获取复制对象对应属性的值
                        // When either value is null nothing is copied, so this method cannot clear
                        // a property to null.
                        if (oldValue != null && newValue != null && !oldValue.Equals(newValue) && pInfo.Name != "Id")
                        {
                            pInfo.SetValue(oldPoint, newValue, null);   //赋值
                        }
                    }
                }
            }
            // The same oldPoint instance is returned after being changed in place, or null if
            // oldPoint was null.
            return oldPoint;
        }
    }
}
