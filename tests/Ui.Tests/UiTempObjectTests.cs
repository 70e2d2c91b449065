/*
 * Checks that a new UiTempObject holds a non-zero native pointer and reports class
 * UiProductCheckFile.
 */
using System;
using WelneTro.Tree;
using WelneTro.UiObject;
using Xunit;

namespace Ui.Tests
{
    public class UiTempObjectTests
    {
        [Fact]
        public void TempObjectKeepsTheObjectItCreates()
        {
            UiTempObject temp = new UiTempObject();

            Assert.NotEqual(IntPtr.Zero, temp.GetIntPtr());
            Assert.Equal(UiClassID.UiProductCheckFile, temp.ObjectClassId);
        }
    }
}
