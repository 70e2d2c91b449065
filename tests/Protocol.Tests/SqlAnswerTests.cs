/*
 * Tests the SQL answer path. AnswerBody writes answer bodies by hand, and two of them, the first
 * flagged as followed by another, are grouped into one bag whose DataTable holds every row. A
 * second test inserts areas through a live connection. It then runs a log query whose keyword
 * holds a percent sign, escaped so that it matches literally.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using Xunit;

namespace Protocol.Tests
{
    public class SqlAnswerTests
    {
        /// <summary>
        /// Writes a leading 0, the row count, -1 and a column count of 2. Each row then gives an
        /// int ID typed VT_I4 with length 4 and the text "name" plus the ID typed VT_BSTR with
        /// length 0, each cell preceded by zero fields as written below.
        /// </summary>
        private static byte[] AnswerBody(params int[] ids)
        {
            MemoryStream body = new MemoryStream();
            body.WriteObject(0);
            body.WriteObject(ids.Length);
            body.WriteObject(-1);
            body.WriteObject(2);
            foreach (int id in ids)
            {
                body.WriteObject(0);
                body.WriteObject(0);
                body.WriteObject((int)VARENUM.VT_I4);
                body.WriteObject(4);
                body.WriteObject(id);
                body.WriteObject(0);
                body.WriteObject((int)VARENUM.VT_BSTR);
                body.WriteObject(0);
                body.WriteObject("name" + id);
            }
            return body.ToArray();
        }

        [Fact]
        public void AnswerInTwoPacketsIsMergedIntoOneTable()
        {
            // The front part carries HasFollowMsg, so it counts as continued. The back part has no
            // flag and ends the answer.
            MessageHead head = new MessageHead(MsgProperty.None, true) { CommandID = 0x00090001, HasFollowMsg = true };
            UiMessageBag front = ProtocolSetup.Manager.ParseBody(head, AnswerBody(1, 2));
            UiMessageBag back = ProtocolSetup.Manager.ParseBody(new MessageHead(MsgProperty.None, true) { CommandID = 0x00090001 }, AnswerBody(3));

            Assert.True(ProtocolSetup.Manager.CanGroupMessageBag(0x00090001));
            // Grouping appends the back rows after the front rows, giving IDs 1, 2, 3. So row 2
            // column 0 is 3, row 1 column 1 is "name2", and the merged head loses HasFollowMsg.
            UiMessageBag merged = ProtocolSetup.Manager.GroupMessageBag(front, back);
            DataTable table = Assert.IsType<DataTable>(merged.MessageData[3]);
            Assert.False(merged.Head.HasFollowMsg);
            Assert.Equal(3, table.Rows.Count);
            Assert.Equal(3, table.Rows[2][0]);
            Assert.Equal("name2", table.Rows[1][1]);
        }

        [Fact]
        public void OperationLogKeywordWithPercentFindsOnlyItsRows()
        {
            UiServerTcpCommunication comm = ServerCommunicationTests.Connect(ServerCommunicationTests.StartServer(), "secret");
            Assert.True(comm.OpenWait());
            foreach (string name in new[] { "Valve 50% open", "Valve 500 open" })
            {
                UiMessageBag insert = new UiMessageBag(1, comm.TopLevelServerNO);
                insert.MessageData.Add(new UiObjectIdentity(UiClassID.Server, comm.TopLevelServerNodeID));
                insert.MessageData.Add(UiNameObject.CreateObject(UiClassID.Area));
                ((UiNameObject)insert.MessageData[1]).FullName = name;
                comm.SendMessageBagWait(insert);
            }
            // OperationLogUserControl's keyword clause, escaped for SQL Server as it does
            string keyword = "50%".Replace("%", "[%]").Replace("'", "''");
            // Command 0x80001 sends the raw SQL text as its only value, and slot 3 of the answer
            // holds the result table.
            UiMessageBag query = new UiMessageBag(0x80001, comm.TopLevelServerNO, MsgProperty.Reliable, false);
            query.MessageData = new List<object> { "select top 10 L.Description From dbo.LOG as L where 1 = 1 and  (Description like '%" + keyword
                + "%' or exists(select nID from NameObject where nID = L.ObjectID and strFullName like '%" + keyword + "%'))" };
            DataTable log = (DataTable)comm.SendMessageBagWait(query).MessageData[3];
            // Unescaped, "%50%%" would also match "Valve 500 open". Escaped, only one row comes
            // back, and it must end with "Valve 50% open".
            Assert.EndsWith("Valve 50% open", (string)Assert.Single(log.Rows.Cast<DataRow>())[0]);
        }
    }
}
