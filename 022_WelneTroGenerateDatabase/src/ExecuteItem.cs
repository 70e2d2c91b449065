/*
 * Holds one script's file name and its SQL command texts, which DBHelper runs in order and reports
 * by name.
 */
using System.Collections.Generic;

namespace WelneTro.GenerateDatabase
{
    class ExecuteItem
    {
        public string FileName { get; set; }

        public List<string> CommandTextList { get; set; }

        public ExecuteItem(string fileName, List<string> sqlCommandText)
        {
            FileName = fileName;
            CommandTextList = sqlCommandText;
        }
    }
}
