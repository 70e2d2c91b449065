/*
 * Round-trips the GraphicItem key header: GetStructBytes turns a four-part key and DateLength into
 * bytes, and the byte constructor reads them back. It also checks how IsAvailable and IsDefault
 * treat all -1 and all 0 keys.
 */
using WelneTro.MapCtrl;
using Xunit;

namespace Maps.Tests
{
    /// <summary>
    /// MapCanvas.SaveData writes, before each item's data, the key header that
    /// GraphicItem.GetStructBytes makes; LoadData reads it back with GetKey.
    /// </summary>
    public class GraphicItemTests
    {
        [Fact]
        public void KeyHeaderReadsBackAsTheSameKeyAndLength()
        {
            GraphicItem item = new GraphicItem();
            item.DateLength = 345;
            byte[] header = item.GetStructBytes("3;7;2;12");

            // For this key the header is 28 bytes long.
            Assert.Equal(28, header.Length);
            GraphicItem read = new GraphicItem(header);
            // ChildClassID comes back as the first key part (3) and AttributeID as the fourth
            // (12).
            Assert.Equal("3;7;2;12", read.ToString());
            Assert.Equal(345, read.DateLength);
            Assert.Equal(3, read.ChildClassID);
            Assert.Equal(12, read.AttributeID);
        }

        [Fact]
        public void UnboundAndDefaultKeysAreTold()
        {
            // An all -1 key is neither available nor default, while an all 0 key read back from
            // bytes is both.
            GraphicItem unbound = new GraphicItem().GetStringToStruct("-1;-1;-1;-1");
            Assert.False(unbound.IsAvailable);
            Assert.False(unbound.IsDefault());

            GraphicItem empty = new GraphicItem(new GraphicItem().GetStructBytes("0;0;0;0"));
            Assert.True(empty.IsDefault());
            Assert.True(empty.IsAvailable);
        }
    }
}
