/*
 * Extension methods that classify a PWResultCode by its top bit.
 */
using System;

namespace WelneTro.ProcessWatcher.Communication
{
    /// <summary>
    /// ProcessWatch自定义码助手
    /// </summary>
    public static class PWResultCodeHelper
    {
        public const int ERROR_FIX = unchecked(1 << 31);
        public const int OK_FIX = 0;

        /// <summary>
        /// 判断代码是否成功(非失败)
        /// </summary>
        /// <param name="pwResultCode"></param>
        /// <returns></returns>
        public static Boolean IsOK(this PWResultCode pwResultCode)
        {
            return !(pwResultCode.IsError());
        }

        /// <summary>
        /// 判断代码是否失败(非成功)
        /// </summary>
        /// <param name="pwResultCode"></param>
        /// <returns></returns>
        public static Boolean IsError(this PWResultCode pwResultCode)
        {
            // ERROR_FIX is 1 << 31, the sign bit, so a code counts as an error exactly when that
            // bit is set. For example, 0x80000001 is an error, while 0 and 0x7FFFFFFF count as OK.
            return (pwResultCode & (PWResultCode)(ERROR_FIX)) == (PWResultCode)(ERROR_FIX);
        }
    }
}
