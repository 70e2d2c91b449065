/*
 * Sends point values and object inserts to the server that AlarmRaisingTests.Connect reaches, then
 * runs report-style SQL through Query and checks the rows that come back. The first test inserts a
 * device with a long point and a float point and uploads one value for each. It then reads them
 * through the curve, point value and trend queries and the decimal look-up. The second test
 * inserts an area and reads the operation log. Time filters use a window of about a minute around
 * now, and device or keyword filters narrow the rows to what each test wrote.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using WelneTro.MessageCommonStruct;
using WelneTro.Reporting.Reports;
using WelneTro.UiMessage;
using WelneTro.UiMessageCommonStruct;
using WelneTro.UiObject;
using TestSupport;
using Xunit;

namespace Reports.Tests
{
    /// <summary>
    /// The reports' data: each report sends its T-SQL as 0x80001 and reads the answer table (index 3).
    /// </summary>
    public class ReportDataTests
    {
        /// <summary>
        /// Wraps the SQL as the single data item of a reliable bag and waits for the reply; the
        /// failure message is the SQL itself. The answer table is taken from reply item 3, so a
        /// reply with fewer items, or another type there, throws instead of returning.
        /// </summary>
        internal static DataTable Query(UiServerTcpCommunication comm, string sql)
        {
            UiMessageBag bag = new UiMessageBag(0x80001, comm.TopLevelServerNO, MsgProperty.Reliable, false);
            bag.MessageData = new List<object> { sql };
            UiMessageBag reply = comm.SendMessageBagWait(bag);
            Assert.True(ResultCodeEnumJudgeHelper.IsSucceeded(reply.Head.ErrorCode), sql);
            return (DataTable)reply.MessageData[3];
        }

        [Fact]
        public void UploadedPointValuesComeBackToThePointValueQueriesWithTheirDecimals()
        {
            UiServerTcpCommunication comm = AlarmRaisingTests.Connect();
            UiNameObject device = UiNameObject.CreateObject(UiClassID.UiModbusTcpDevice);
            device.FullName = "meter";
            // The stored device is kept because its assigned class and ID are needed as the
            // points' parent and in the SQL.
            device = StandIn.Insert(comm, new UiObjectIdentity(UiClassID.Server, comm.TopLevelServerNodeID), device);
            List<DevicePointValueUploadStruct> values = new List<DevicePointValueUploadStruct>();
            foreach (UiClassID pointClass in new[] { UiClassID.UD_TYPE_LONG, UiClassID.UD_TYPE_FLOAT })
            {
                UiDevicePoint point = (UiDevicePoint)UiNameObject.CreateObject(pointClass);
                // values.Count + 1 numbers the long point 1 and the float point 2.
                point.Index = values.Count + 1;
                // The empty format on the long point and "3" on the float point come back as the
                // degrees -1 and 3 checked at the end.
                point.Format = pointClass == UiClassID.UD_TYPE_LONG ? "" : "3";
                point = (UiDevicePoint)StandIn.Insert(comm, new UiObjectIdentity(device.ObjectClassId, device.Id), point);
                // Values are raw bytes: BitConverter gives the int 7 and the float 2.5f in the
                // machine's byte order.
                values.Add(new DevicePointValueUploadStruct() { DevicePointClassID = point.ObjectClassId, DevicePointID = point.Id, DevicePointIndex = point.Index,
                    DevicePointValue = pointClass == UiClassID.UD_TYPE_LONG ? BitConverter.GetBytes(7) : BitConverter.GetBytes(2.5f) });
            }
            // the collection server's upload (008 ServerCommunication's bag)
            UiMessageBag upload = new UiMessageBag(131105, comm.TopLevelServerNO);
            // The upload data is the device class, the device ID and the list of point values, in
            // that order.
            upload.MessageData.Add(device.ObjectClassId);
            upload.MessageData.Add(device.Id);
            upload.MessageData.Add(values);
            Assert.True(ResultCodeEnumJudgeHelper.IsSucceeded(comm.SendMessageBagWait(upload).Head.ErrorCode));

            // 007's curve view: the times in the client's own format
            DataTable curve = Query(comm, $"  select nDeviceID, nIndex,value,date from pointValue where    date between '{DateTime.Now.AddSeconds(-60)}' and '{DateTime.Now.AddSeconds(1)}' and nDeviceID = ({device.Id}) and nIndex={2} order by Date ");
            // 2.5 is exact as a float, so the double read back compares equal without a tolerance.
            Assert.Equal(2.5, Convert.ToDouble(Assert.Single(curve.Rows.Cast<DataRow>())[2]));
            // 031's point value report (rounded as BuildSQL does for an accuracy) and trend report
            DataTable report = Query(comm, "select date,Convert(float,round(value,1)) as value,nDeviceID,nIndex,'meter' as DevicePath from pointValue where nDeviceID='" + device.Id
                + "' and nIndex in (1,2)  and date>='" + DateTime.Now.AddMinutes(-1).ToString("yyyy-MM-dd HH:mm:ss") + "' and date<='" + DateTime.Now.AddMinutes(1).ToString("yyyy-MM-dd HH:mm:ss") + "' order by date desc");
            // The values are sorted before comparing, so the check does not depend on which row
            // the date order puts first.
            Assert.Equal(new[] { 7.0, 2.5 }, report.Rows.Cast<DataRow>().Select(r => Convert.ToDouble(r[1])).OrderByDescending(v => v));
            // The date column must arrive as a DateTime, not as text.
            Assert.IsType<DateTime>(report.Rows[0][0]);
            // top 1 with ascending date limits the trend query to one of the two values.
            DataTable trend = Query(comm, string.Format("select top {0} '' as AreaID,'' as AreaDesc,'' as AreaSort,nDeviceID,nIndex,[value],[date],'' as nIndexName from ( select * from PointValue where [date] between '{1}' and '{2}' and [nDeviceID] in ({3}) ) P where P.nIndex in ({4}) order by p.date asc",
                1, DateTime.Now.AddMinutes(-1).ToString("yyyy-MM-dd HH:mm:ss"), DateTime.Now.AddMinutes(1).ToString("yyyy-MM-dd HH:mm:ss"), device.Id, "1,2"));
            Assert.Single(trend.Rows);

            // the decimals the point value report shows each value with (0x20013)
            Dictionary<long, int> degrees = null;
            // The map goes from device ID to the indexes asked for; degrees is read straight after
            // the call, so the check relies on the callback having run by then.
            DevicePointDegreeEntity.GetDevicePointDegree(comm, new Dictionary<int, List<int>>() { { device.Id, new List<int>() { 1, 2 } } }, result => degrees = (Dictionary<long, int>)result);
            Assert.Equal(new[] { -1, 3 }, degrees.Values);
        }

        [Fact]
        public void OperationLogListsTheLoginAndTheInsertsWithTheOperatorsName()
        {
            UiServerTcpCommunication comm = AlarmRaisingTests.Connect();
            // Inserting the area named hall gives a log row whose description the keyword filter
            // below finds.
            UiNameObject area = UiNameObject.CreateObject(UiClassID.Area);
            area.FullName = "hall";
            StandIn.Insert(comm, new UiObjectIdentity(UiClassID.Server, comm.TopLevelServerNodeID), area);

            // OperationLogUserControl: "select top N" before its clause, classes checked, a keyword
            DataTable log = Query(comm, "select top 10 " + @" Row_Number() over(order by getdate()) as row_index, L.logTime, O.strFullName, L.Description,L.ClassID From dbo.LOG as L left join nameobject as O "
                + " on O.nid=L.OPERATOR and  (O.nClassID=1200 or O.nClassID=1201) " + "where  L.logTime >= '" + DateTime.Now.AddMinutes(-1).ToString("yyyy-MM-dd HH:mm:ss")
                + "' and L.logTime <= '" + DateTime.Now.AddMinutes(1).ToString("yyyy-MM-dd HH:mm:ss") + "' " + " and (1= 2 or L.ClassID = '62' or L.ClassID = '1200')"
                + " and  (Description like '%%' or exists(select nID from NameObject where nID = L.ObjectID and strFullName like '%hall%'))");
            // The two rows are the login and the area insert, both joined to the operator admin.
            // "1= 2 or" only opens the class list, and like '%%' matches any non-null description.
            Assert.Equal(2, log.Rows.Count);
            Assert.All(log.Rows.Cast<DataRow>(), row => Assert.Equal("admin", row[2]));
            // Class IDs must come back as 1200 then 62, and the second row's description must name
            // hall.
            Assert.Equal(new[] { 1200, 62 }, log.Rows.Cast<DataRow>().Select(row => Convert.ToInt32(row[4])));
            Assert.Contains("hall", (string)log.Rows[1][3]);
        }
    }
}
