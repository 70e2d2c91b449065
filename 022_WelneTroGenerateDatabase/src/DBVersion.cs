/*
 * Reads the software version string from the Version key of the VersionInfo section in
 * Config\Version.ini under the application path, using the Win32 GetPrivateProfileString call. A
 * missing file or key yields an empty string, and values are limited to the 255-character buffer.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;

namespace WelneTro.GenerateDatabase
{
    public class DBVersion
    {
        /// <summary>
        /// 取得软件版本号
        /// </summary>
        /// <returns></returns>
        public static string GetVersion()
        {
            return ReadValue();
        }

        static string s_fileName = WelneTro.Services.UiServices.Path.AppPath+@"Config\Version.ini";//版本文件
        static string s_sction = "VersionInfo";
        static string s_key = "Version";
        [DllImport("kernel32")]
        static extern int GetPrivateProfileString(string section, string key, string def, System.Text.StringBuilder retVal, int size, string filePath);
        //读

        static string ReadValue()
        {
            StringBuilder temp = new StringBuilder(255);
            GetPrivateProfileString(s_sction, s_key, "", temp, 255, s_fileName);
            return temp.ToString();
        }
    }
}
