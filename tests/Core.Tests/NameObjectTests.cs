using System;
using WelneTro.UiObject;
using Xunit;

namespace Core.Tests
{
    public class NameObjectTests
    {
        static NameObjectTests()
        {
            UiAccessInitClass.InitDllAllClass();
            UiDeviceInitClass.InitDllAllClass();
        }

        [Fact]
        public void OperatorFromBytesReadsBackFieldsAndWritesSameBytes()
        {
            UiOperator op = (UiOperator)UiNameObject.CreateObject(UiClassID.Operator);
            op.Id = 42;
            op.ServerNO = new UiServerNO(3);
            op.FullName = "admin";
            op.InvalidLoginTimes = 2;
            op.IdType = 5;
            op.ExpirationDay = 90;
            op.UsePolling = true;
            op.ObjectAttribute.AddAttribute(UiClassID.Operator, 7);
            op.AreaIDs = new System.Collections.Generic.HashSet<int> { 11, 12 };
            byte[] bytes = op.ToBytes();

            UiOperator copy = Assert.IsType<UiOperator>(UiNameObject.CreateObject(bytes));
            Assert.Equal(42, copy.Id);
            Assert.Equal(3, copy.ServerNO.Value);
            Assert.Equal("admin", copy.FullName);
            Assert.Equal(2, copy.InvalidLoginTimes);
            Assert.Equal(5, copy.IdType);
            Assert.Equal(90, copy.ExpirationDay);
            Assert.True(copy.UsePolling);
            Assert.True(copy.ObjectAttribute.TestAttribute(UiClassID.Operator, 7));
            Assert.Equal(new[] { 11, 12 }, copy.ArrayAreaIDs);
            Assert.Equal(bytes, copy.ToBytes());
        }

        [Fact]
        public void PointFromBytesKeepsValueTextAndStrings()
        {
            UiNumericPoint point = (UiNumericPoint)UiNameObject.CreateObject(UiClassID.NumericPoint);
            point.ParentDeviceID = 8;
            point.Index = 4;
            point.Unit = "kWh";
            Assert.True(point.SetValue(BitConverter.GetBytes(1234)));
            byte[] bytes = point.ToBytes();

            UiNumericPoint copy = Assert.IsType<UiNumericPoint>(UiNameObject.CreateObject(bytes));
            Assert.Equal(1234, copy.Value);
            Assert.Equal("1234", copy.ValueString);
            Assert.Equal("kWh", copy.Unit);
            Assert.Equal(8, copy.ParentDeviceID);
            Assert.Equal(bytes, copy.ToBytes());
        }

        [Fact]
        public void CreateObjectGivesRegisteredSubclassOrBase()
        {
            Assert.IsType<UiAnalogPoint>(UiNameObject.CreateObject(UiClassID.AnalogPoint));
            // a class with no wrapper of its own gets its nearest registered parent's
            Assert.IsType<UiAnalogPoint>(UiNameObject.CreateObject(UiClassID.UiAnalogLimitPoint));
            Assert.IsType<UiNameObject>(UiNameObject.CreateObject((UiClassID)987654));
        }
    }
}
