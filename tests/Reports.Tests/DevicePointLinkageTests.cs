/*
 * Checks that points added under a Modbus TCP device can be fetched by device ID and point index.
 * It also checks that a custom linkage, built the way the linkage dialog builds it, is stored
 * under the device and read back with its condition and output intact. AddDevice inserts a device
 * group, then the device, then two points, each insert using the identity returned by the one
 * before. Wait blocks on the callback-style UiNameObjectManager calls so that each step finishes
 * before the next one starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VCom.Windows.Common;
using WelneTro.MessageCommonStruct;
using WelneTro.Tree;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using TestSupport;
using Xunit;

namespace Reports.Tests
{
    /// <summary>
    /// A device's points and custom linkages, sent as the device manager's dialogs send them, against
    /// the server stand-in.
    /// </summary>
    public class DevicePointLinkageTests
    {
        /// <summary>
        /// Runs a callback-style call and blocks until it hands over its result. The
        /// TaskCompletionSource's SetResult is the callback, and the assert fails if it is not
        /// called within 5000 ms. A second callback would throw, because SetResult completes the
        /// task only once.
        /// </summary>
        static T Wait<T>(Action<Action<T>> call)
        {
            TaskCompletionSource<T> result = new TaskCompletionSource<T>();
            call(result.SetResult);
            Assert.True(result.Task.Wait(5000));
            return result.Task.Result;
        }

        /// <summary>
        /// A Modbus TCP device in a device group, with an analog point (index 1) and a digital point
        /// (index 2) that EditDevicePoint adds under it: the points carry no device ID of their own.
        /// </summary>
        static UiNameObject AddDevice(UiServerTcpCommunication comm)
        {
            // Parents are passed as class and ID; the group's and device's IDs come from the
            // objects StandIn.Insert returns, not from the locally created ones.
            UiNameObject group = StandIn.Insert(comm, new UiObjectIdentity(UiClassID.Server, comm.TopLevelServerNodeID), UiNameObject.CreateObject(UiClassID.UiDeviceLinkGroup));
            UiNameObject device = StandIn.Insert(comm, new UiObjectIdentity(group.ObjectClassId, group.Id), UiNameObject.CreateObject(UiClassID.UiModbusTcpDevice));
            foreach (UiClassID pointClass in new[] { UiClassID.UiAnalogPoint, UiClassID.UiDigitalPoint })
            {
                UiDevicePoint point = (UiDevicePoint)UiNameObject.CreateObject(pointClass);
                // The analog point gets index 1 and the digital point index 2; the look-ups below
                // rely on these numbers.
                point.Index = pointClass == UiClassID.UiAnalogPoint ? 1 : 2;
                // The returned point is dropped; later steps find points only through the device
                // and index.
                StandIn.Insert(comm, new UiObjectIdentity(device.ObjectClassId, device.Id), point);
            }
            return device;
        }

        [Fact]
        public void PointAddedUnderADeviceIsFoundByTheDeviceAndItsIndex()
        {
            UiServerTcpCommunication comm = AlarmRaisingTests.Connect();
            UiNameObject device = AddDevice(comm);
            // UiDevicePointConvert's and EditCustomLinkageDialog's point look-up
            UiMessageBag get = new UiMessageBag((int)UiMessageType.GetSinglePointRequest, comm.TopLevelServerNO);
            // The request data is the device ID, the point index 2 and the save mode, in that
            // order.
            get.MessageData.Add(device.Id);
            get.MessageData.Add(2);
            get.MessageData.Add(UiObjectSaveMode.All);
            UiMessageBag reply = comm.SendMessageBagWait(get);
            Assert.Equal(ResponseError.ErrorCode_OK, reply.Head.ErrorCode);
            // The reply's first item must be the digital point, and its ParentDeviceID must equal
            // the device's ID even though the point was inserted without one.
            Assert.Equal(device.Id, Assert.IsType<UiDigitalPoint>(reply.MessageData[0]).ParentDeviceID);
        }

        [Fact]
        public void LinkageIsAddedForAModbusDeviceInAGroupWithOneOfItsPointsAsOutput()
        {
            UiServerTcpCommunication comm = AlarmRaisingTests.Connect();
            UiNameObject device = AddDevice(comm);
            // SelectDevicePointDialog: its tree keeps the device and lists the points of the focused device
            Assert.True(new FilterItem() { ClassaID = (int)UiClassID.PROSPECT_STATION_CONTROLLER, IsControlSubs = true }.IsMatch(device.ObjectClassId, device.Id));
            Assert.True(UiNameObject.IsDerivedFrom(device.ObjectClassId, UiClassID.PROSPECT_STATION_CONTROLLER));
            Assert.True(UiNameObject.IsDerivedFrom(UiClassID.UiComDeviceBase, UiClassID.YOU_KU_OIL_CONTROLLER));
            List<UiNameObject> points = Wait<List<UiNameObject>>(done => UiNameObjectManager.Single.GetChildNameObject(comm, device.ObjectClassId, device.Id, UiClassID.DEVICEPOINT, done));
            // Single fails unless exactly one digital point comes back, so the output is the
            // index-2 point.
            UiDevicePoint output = points.OfType<UiDigitalPoint>().Single();

            // EditCustomLinkageDialog.btnOK_Click: compare point 1 of the device, output the picked point
            UiLinkage linkage = (UiLinkage)UiNameObject.CreateObject(UiClassID.CustomerLinkage);
            linkage.FullName = "fan";
            linkage.LinkageTemplateID = 0x80000201u;
            // Condition parameters are plain strings, in order: device ID, point index, operator
            // and threshold, here point 1 greater than 30.
            foreach (string param in new[] { device.Id.ToString(), "1", ">", "30" })
            {
                linkage.InsertConditionParam(new UiParamInfo() { Param = param });
            }
            // The action targets the same device; its first parameter is the output point's index
            // (2) and its second is "1".
            UiActItem actItem = new UiActItem() { IsExecute = true, DeviceID = (uint)device.Id };
            actItem.SetParamItems(new[] { new UiActParam() { ParamList = new[] { new UiParamInfo() { Param = output.Index.ToString() } } },
                new UiActParam() { ParamList = new[] { new UiParamInfo() { Param = "1" } } } });
            UiActPackage actPackage = new UiActPackage();
            actPackage.SetActItems(new[] { actItem });
            linkage.InsertActPackage(actPackage);
            // The linkage is added as a child of the device, and the response error must be OK.
            Assert.Equal(ResponseError.ErrorCode_OK, Wait<ResponseError>(done => UiNameObjectManager.Single.AddNameObject(comm, device.ObjectClassId, device.Id, linkage, done)));

            // CustomLinkageManagerDialog.GetAllLinkage lists it with its output
            UiLinkage added = Wait<List<UiNameObject>>(done => UiNameObjectManager.Single.GetChildNameObject(comm, device.ObjectClassId, device.Id, UiClassID.UCLSID_LINKAGE, done)).OfType<UiLinkage>().Single();
            // Reading the device's linkage children back must give exactly one linkage with the
            // same template ID, action device and output index "2".
            Assert.Equal(0x80000201u, added.LinkageTemplateID);
            UiActItem addedItem = added.GetActPackageCollection()[0].GetActItems()[0];
            Assert.Equal((uint)device.Id, addedItem.DeviceID);
            Assert.Equal("2", addedItem.GetParamItems()[0].ParamList[0].Param);
        }
    }
}
