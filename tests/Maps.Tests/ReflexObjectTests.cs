using WelneTro.MapCtrl;
using Xunit;

namespace Maps.Tests
{
    /// <summary>
    /// MapCustomizeCell.SaveData writes each bound property of a cell with ReflexObject.getObjectData
    /// and LoadData reads it back with SetObjectData.
    /// </summary>
    public class ReflexObjectTests
    {
        [Fact]
        public void BoundPropertyRecordReadsBack()
        {
            ReflexObject saved = new ReflexObject();
            saved.MarkObject = 7;
            saved.BindingPropertyName = "温度Value";
            saved.PropertyName = BindingPropertyEnum.Height;

            ReflexObject read = new ReflexObject();
            read.SetObjectData(saved.getObjectData());

            Assert.Equal(7, read.MarkObject);
            Assert.Equal("温度Value", read.BindingPropertyName);
            Assert.Equal(BindingPropertyEnum.Height, read.PropertyName);
        }
    }
}
