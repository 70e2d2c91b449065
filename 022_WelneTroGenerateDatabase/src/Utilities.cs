/*
 * Keeps database connection settings in the DataBaseConfig section of an INI file under the
 * configuration path, using the Win32 profile functions, and gathers SQL scripts for creating the
 * database. The static constructor sets the INI path before any other member runs. GetAllSQL reads
 * the stored connect type to choose a script folder, then walks it recursively. Each .sql file has
 * its block comments stripped and is split into GO-separated batches. GetWelneTroServer separately
 * lists running KNDServer processes started from the application folder.
 */
namespace WelneTro.GenerateDatabase
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Text.RegularExpressions;
    using WelneTro.Services;
    using static WelneTro.Utility.MultiLanguage.Services;

    internal class Utilities
    {
        /// <summary>
        /// Shared by every INI read and write.
        /// </summary>
        private static string m_FilePath;

        static Utilities()
        {
            m_FilePath = UiServices.Path.ConfigPath + @"\MJSYS.ini";
        }

        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);
        public static Process[] GetWelneTroServer()
        {
            // Matching on the full executable path, upper-cased and trimmed, leaves out same-named
            // processes started from other folders.
            string item = UiServices.Path.AppPath + "KNDServer.exe";
            List<Process> list = new List<Process>();
            foreach (Process process in Process.GetProcessesByName("KNDServer"))
            {
                if (process.MainModule.FileName.ToUpper().Trim() == item.ToUpper().Trim())
                {
                    list.Add(process);
                }
            }
            return list.ToArray();
        }

        private static string GetValueFromINIByName(string name)
        {
            // The profile call writes at most 100 characters, terminator included, so longer
            // values come back cut short. A missing key yields the empty default.
            StringBuilder retVal = new StringBuilder(100);
            GetPrivateProfileString("DataBaseConfig", name, "", retVal, 100, m_FilePath);
            return retVal.ToString();
        }
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        private static void WriteInivalue(string Key, string value)
        {
            WritePrivateProfileString("DataBaseConfig", Key, value, m_FilePath);
        }

        private static void WriteDBServerName(string server)
        {
            WriteInivalue("DBServerName", server);
        }
        private static void WriteDBName(string database)
        {
            WriteInivalue("DBTableName", database);
        }

        private static void WriteDBConnectType(string dbConnectType)
        {
            WriteInivalue("DBConnectType", dbConnectType);
        }

        public static void WriteDatabaseInfo(string server, string database, string dbConnectType)
        {
            string str = database;
            // For type "2" the name becomes a relative Access file path, e.g. "Shop" is stored as
            // Access\Shop.mdb. Other types store the name unchanged.
            if (dbConnectType == "2")
            {
                str = string.Format(@"Access\{0}.mdb", str);
            }

            WriteDBServerName(server);
            WriteDBName(str);
            WriteDBConnectType(dbConnectType);
        }

        public static string GetDBServerName()
        {
            return GetValueFromINIByName("DBServerName");
        }

        public static string GetDBName()
        {
            return GetValueFromINIByName("DBTableName");
        }

        public static int GetDBConnectType()
        {
            int result = 2;
            // TryParse sets result to 0 when it fails, so the fallback is assigned again: a
            // missing or non-numeric value such as "abc" gives 2.
            if (!int.TryParse(GetValueFromINIByName("DBConnectType"), out result))
            {
                result = 2;
            }
            return result;
        }

        public static List<ExecuteItem> GetAllSQL()
        {
            string path = string.Empty;

            int type = GetDBConnectType();
            // Type 1 reads scripts from DatabaseFile and type 2 from AccessFile, both under the
            // application folder.
            if (type == 1)
            {
                path = UiServices.Path.AppPath + "DatabaseFile";
            }
            else if (type == 2)
            {
                path = UiServices.Path.AppPath + "AccessFile";
            }

            // A zh-CN subfolder marks a script set divided by language. The subfolder named by
            // Language.CurrentLanguage is then used instead.
            if (Directory.Exists(path + @"\zh-CN"))
            {
                path = path + @"\" + Language.CurrentLanguage;
            }

            return GetAllSQL(path);
        }

        private static List<ExecuteItem> GetAllSQL(string path)
        {
            List<ExecuteItem> list = new List<ExecuteItem>();
            DirectoryInfo directory = new DirectoryInfo(path);
            // A missing folder gives an empty list rather than an error.
            if (!Directory.Exists(path))
                return list;
            // 获取文件信息
            foreach (FileInfo info in directory.GetFiles())
            {
                // Compared upper-cased, so .sql and .SQL both match.
                if (info.Extension.ToUpper().Trim() == ".SQL")
                {
                    var cmds = GetCommandsFromFile(info);
                    // Files that yield no non-empty batch add no item.
                    if (cmds.Count > 0)
                    {
                        list.Add(new ExecuteItem(info.FullName, cmds));
                    }
                }
            }

            // A folder's own files come before the items of its subfolders, depth first.
            foreach (var dir in directory.GetDirectories())
            {
                var item = GetAllSQL(dir.FullName);

                list.AddRange(item.ToArray());
            }
                
            return list;
        }

        private static List<string> GetCommandsFromFile(FileInfo info)
        {
            List<string> commands = new List<string>();
            string allText = File.ReadAllText(info.FullName, Encoding.Default);
            RemoveCommont(ref allText);
            // "GO" in any letter case right after a line break splits; the rest of that line stays
            // in the next batch. Names and strings keep their letter case.
            var cmds = Regex.Split(allText, "\r\nGO", RegexOptions.IgnoreCase);
            foreach (var item in cmds)
            {
                // Line breaks are removed only for the emptiness test, so batches made only of
                // line breaks are dropped. Kept batches retain their original text.
                string temp = item.Replace("\r\n", "");
                if (!string.IsNullOrEmpty(temp))
                {
                    commands.Add(item);
                }
            }
            return commands;
        }

        private static void RemoveCommont(ref string allText)
        {
            while (allText.Contains("/*"))
            {
                int begin = allText.IndexOf("/*");
                int end = allText.IndexOf("*/");
                allText = allText.Remove(begin, end - begin + 2);
            }
        }
    }
}
