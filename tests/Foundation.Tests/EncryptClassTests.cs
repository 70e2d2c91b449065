/*
 * Round-trips a short text through Encrypt and the private DecryptData, which reads one file and
 * writes its plain text to another.
 */
using System;
using System.IO;
using System.Reflection;
using WelneTro;
using Xunit;

namespace Foundation.Tests
{
    public class EncryptClassTests
    {
        [Fact]
        public void DecryptDataWritesTheWholeFile()
        {
            string inName = Path.GetTempFileName(), outName = Path.GetTempFileName();
            // Encrypt returns Base64, so the input file holds the decoded raw bytes.
            File.WriteAllBytes(inName, Convert.FromBase64String(EncryptClass.Encrypt("door 12 opened")));

            typeof(EncryptClass).GetMethod("DecryptData", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { inName, outName });

            Assert.Equal("door 12 opened", File.ReadAllText(outName));
            File.Delete(inName);
            File.Delete(outName);
        }
    }
}
