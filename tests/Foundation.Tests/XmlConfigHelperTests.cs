/*
 * Writes an unclosed XML file, saves through an XmlConfigHelper that could not read it, and checks
 * the file still holds its original text.
 */
using System;
using System.IO;
using WelneTro;
using Xunit;

namespace Foundation.Tests
{
    public class XmlConfigHelperTests
    {
        [Fact]
        public void SavingAfterAFailedReadKeepsTheFile()
        {
            // A GUID file name keeps each run from touching another run's file.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(file, "<Config><Unclosed>");

            new XmlConfigHelper(file).SaveConfig();

            Assert.Equal("<Config><Unclosed>", File.ReadAllText(file));
            File.Delete(file);
        }
    }
}
