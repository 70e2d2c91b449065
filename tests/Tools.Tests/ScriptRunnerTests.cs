/*
 * Calls GetAllSQL on a temporary folder through reflection, since it is a non-public static method
 * of WelneTro.GenerateDatabase.Utilities. It returns one item per .sql file, with files at the
 * root before files in subfolders. Each item has a FileName and a CommandTextList of batches, with
 * block comments stripped and the text split on GO lines.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Xunit;

namespace Tools.Tests
{
    /// <summary>
    /// 022: the scripts under a folder are read file by file (subfolders after), comments stripped
    /// and split into batches on GO lines.
    /// </summary>
    public class ScriptRunnerTests
    {
        [Fact]
        public void SplitsScriptsOnGoLinesAndStripsComments()
        {
            string root = Path.Combine(Path.GetTempPath(), "ToolsTests-" + Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(root, "TABLE"));
            // GO lines are written here as go, GO and Go, while google and 'Go' sit inside
            // statements and must not split. The blank line and the last Go must not produce an
            // empty batch.
            File.WriteAllText(Path.Combine(root, "Data.sql"),
                "/* seed data\r\n   for the logo table */\r\nINSERT INTO [Logo] VALUES ('google')\r\ngo\r\n" +
                "INSERT INTO [Logo] VALUES ('Go') /* inline */\r\nGO\r\n\r\nGo\r\n", Encoding.UTF8);
            File.WriteAllText(Path.Combine(root, "TABLE", "Logo.sql"), "CREATE TABLE [Logo]([strName] nvarchar(50))\r\nGO", Encoding.UTF8);
            // readme.txt also holds a GO line, yet it is not returned: only .sql files are read.
            File.WriteAllText(Path.Combine(root, "readme.txt"), "not a script\r\nGO\r\n", Encoding.UTF8);
            try
            {
                var assembly = Assembly.Load("WelneTro.GenerateDatabase");
                var getAllSql = assembly.GetType("WelneTro.GenerateDatabase.Utilities")
                    .GetMethod("GetAllSQL", BindingFlags.NonPublic | BindingFlags.Static, null, new[] { typeof(string) }, null);
                // The items' type is not public, so Get reads their properties by name.
                var items = ((IEnumerable)getAllSql.Invoke(null, new object[] { root })).Cast<object>().ToList();

                Assert.Equal(new[] { Path.Combine(root, "Data.sql"), Path.Combine(root, "TABLE", "Logo.sql") }, items.Select(i => Get<string>(i, "FileName")));
                // The first batch keeps the line break left where the comment was stripped.
                // Trailing line breaks are trimmed before comparing, and the inline comment leaves
                // its leading space behind.
                Assert.Equal(new[]
                {
                    "\r\nINSERT INTO [Logo] VALUES ('google')",
                    "\r\nINSERT INTO [Logo] VALUES ('Go') ",
                }, Get<List<string>>(items[0], "CommandTextList").Select(c => c.TrimEnd('\r', '\n')));
                // Compared without trimming: a final GO with no line break after it still ends the
                // batch without leaving text behind.
                Assert.Equal(new[] { "CREATE TABLE [Logo]([strName] nvarchar(50))" }, Get<List<string>>(items[1], "CommandTextList"));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        private static T Get<T>(object item, string property)
        {
            return (T)item.GetType().GetProperty(property).GetValue(item);
        }
    }
}
