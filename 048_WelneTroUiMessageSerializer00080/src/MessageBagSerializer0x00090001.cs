/*
 * Decodes command 0x00090001 bodies into a UiMessageBag whose MessageData holds three integers
 * followed by a DataTable at index 3, and merges bags of this command. ParseBody reads four 32-bit
 * header values, then for each row a skipped value and for each column a skipped value, a type
 * code, a size and a value whose reading depends on the type code. GroupMessageBag appends the
 * rows of a following bag to an earlier bag's table and carries the follow-message flag forward,
 * so a table split over several messages can be joined. Writing is not supported.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;

using WelneTro.UiMessage;
using WelneTro.MessageCommonStruct;

namespace WelneTro.UiMessageSerializer0008_0009
{
    public class MessageBagSerializer0x00090001 : Serializer
    {
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { 0x00090001 };
            }
        }

        public override WelneTro.UiMessage.UiMessageBag ParseBody(WelneTro.UiMessage.MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag m0001Bag = new UiMessageBag(head);
            m0001Bag.MessageData = new List<object>();
            DataTable table = new DataTable();
            // A body of exactly 8 bytes becomes a placeholder result of 0, 0, -1 and an empty
            // table with no columns, which keeps the table at index 3 where GroupMessageBag looks
            // for it.
            if (bodyBytes.Length == 8)
            {
                m0001Bag.MessageData.Add(0);
                m0001Bag.MessageData.Add(0);
                m0001Bag.MessageData.Add(-1);
                m0001Bag.MessageData.Add(table);
                return m0001Bag;
            }
            int index = 0;
            int RecordsetLockingType = 0;
            int RecordsetLockingType2 = 0;
            // The second value read, RecordsetLockingType2, is the row count used by the loop
            // below.
            RecordsetLockingType = ParseUtility.ReadInt32(bodyBytes, ref index);
            RecordsetLockingType2 = ParseUtility.ReadInt32(bodyBytes, ref index);
            int iCount = 0;
            m0001Bag.MessageData.Add(RecordsetLockingType);
            m0001Bag.MessageData.Add(RecordsetLockingType2);
            m0001Bag.MessageData.Add(ParseUtility.ReadInt32(bodyBytes, ref index));

            // iCount is the column count; it goes into no MessageData entry and shows only in the
            // table's columns.
            iCount = ParseUtility.ReadInt32(bodyBytes, ref index);
            // Each row needs at least 4 bytes plus 12 per column (three 32-bit fields) before any
            // value bytes, computed in long so large counts cannot overflow. For example, 2 rows
            // of 3 columns need at least 2 * (4 + 36) = 80 remaining bytes, or the body is
            // rejected. A zero or negative row count skips both this check and the row loop.
            if (RecordsetLockingType2 > 0
                && (long)RecordsetLockingType2 * (4L + 12L * Math.Max(iCount, 0)) > (long)(bodyBytes.Length - index))
            {
                throw new InvalidDataException();
            }
            for (int iCol = 0; iCol < iCount; ++iCol)
            {
                // Columns are named "0", "1" and so on and typed object, so each cell can hold
                // whichever type its value decodes to.
                table.Columns.Add(iCol.ToString(), typeof(object));
            }
           
            {
                for (int iRow = 0; iRow < RecordsetLockingType2; ++iRow)
                {
                    // The leading 32-bit value of each row is read only to move index past it.
                    ParseUtility.ReadInt32(bodyBytes, ref index);
                    DataRow dataRow = table.NewRow();
                    table.Rows.Add(dataRow);
                    for (int iCol = 0; iCol < iCount; ++iCol)
                    {
                        // The first 32-bit value of each cell is skipped; cbSize is used only for
                        // array values.
                        ParseUtility.ReadInt32(bodyBytes, ref index);
                        VARENUM vt = (VARENUM)ParseUtility.ReadInt32(bodyBytes, ref index);
                        int cbSize = ParseUtility.ReadInt32(bodyBytes, ref index);
                        // Type codes without a reader below leave the cell as DBNull and do not
                        // move index, so the next cell's fields are read right after cbSize.
                        switch (vt)
                        {
                            case VARENUM.VT_EMPTY:
                                break;
                            case VARENUM.VT_NULL:
                                break;
                            case VARENUM.VT_I2: dataRow[iCol] = ParseUtility.ReadInt16(bodyBytes, ref index);
                                break;
                            case VARENUM.VT_I4: dataRow[iCol] = ParseUtility.ReadInt32(bodyBytes, ref index);
                                break;
                            case VARENUM.VT_R4: dataRow[iCol] = ParseUtility.ReadSingle(bodyBytes, ref index);
                                break;
                            case VARENUM.VT_R8: dataRow[iCol] = ParseUtility.ReadDouble(bodyBytes, ref index);
                                break;
                            case VARENUM.VT_CY: break;
                            case VARENUM.VT_DATE: dataRow[iCol] = ParseUtility.ReadDateTime(bodyBytes, ref index);
                                break;
                            case VARENUM.VT_BSTR: dataRow[iCol] = ParseUtility.ReadString(bodyBytes, ref index);
                                break;
                            case VARENUM.VT_DISPATCH: break;
                            case VARENUM.VT_ERROR: break;
                            // A boolean is stored as a 16-bit value, and any nonzero value becomes
                            // true.
                            case VARENUM.VT_BOOL:
                                Int16 bool1 = ParseUtility.ReadInt16(bodyBytes, ref index);
                                dataRow[iCol] = (bool1 != 0);
                                break;
                            case VARENUM.VT_VARIANT: break;
                            case VARENUM.VT_UNKNOWN: break;
                            case VARENUM.VT_DECIMAL: dataRow[iCol] = ParseUtility.ReadDecimal(bodyBytes, ref index);
                                break;
                            case VARENUM.VT_I1: break;
                            case VARENUM.VT_UI1: break;
                            case VARENUM.VT_UI2: break;
                            case VARENUM.VT_UI4: break;
                            case VARENUM.VT_I8: dataRow[iCol] = ParseUtility.ReadInt64(bodyBytes, ref index);
                                break;
                            case VARENUM.VT_UI8: dataRow[iCol] = ParseUtility.ReadUInt64(bodyBytes, ref index);
                                break;
                            case VARENUM.VT_INT: break;
                            case VARENUM.VT_UINT: break;
                            case VARENUM.VT_VOID: break;
                            case VARENUM.VT_HRESULT: break;
                            case VARENUM.VT_PTR: break;
                            case VARENUM.VT_SAFEARRAY: break;
                            case VARENUM.VT_CARRAY: break;
                            case VARENUM.VT_USERDEFINED: break;
                            case VARENUM.VT_LPSTR: break;
                            case VARENUM.VT_LPWSTR: break;
                            case VARENUM.VT_RECORD: break;
                            case VARENUM.VT_INT_PTR: break;
                            case VARENUM.VT_UINT_PTR: break;
                            case VARENUM.VT_FILETIME: break;
                            case VARENUM.VT_BLOB: break;
                            case VARENUM.VT_STREAM: break;
                            case VARENUM.VT_STORAGE: break;
                            case VARENUM.VT_STREAMED_OBJECT: break;
                            case VARENUM.VT_STORED_OBJECT: break;
                            case VARENUM.VT_BLOB_OBJECT: break;
                            case VARENUM.VT_CF: break;
                            case VARENUM.VT_CLSID: break;
                            case VARENUM.VT_VERSIONED_STREAM: break;
                            case VARENUM.VT_BSTR_BLOB: break;
                            case VARENUM.VT_VECTOR: break;
                            // A bare VT_ARRAY takes cbSize raw bytes and stores them as a byte
                            // array without decoding the elements.
                            case VARENUM.VT_ARRAY:
                                {
                                    byte[] temparray = ReadArrayValue(bodyBytes, ref index, cbSize);
                                    dataRow[iCol] = temparray;
                                    break;
                                }

                            case VARENUM.VT_BYREF: break;
                            case VARENUM.VT_RESERVED: break;
                            case VARENUM.VT_ILLEGAL: break;
                            default:
                                // Codes not listed above that have the VT_ARRAY bit set, such as
                                // VT_ARRAY combined with VT_I4, are read the same way as raw
                                // bytes; any other unlisted code leaves the cell empty and
                                // consumes nothing.
                                if ((vt & VARENUM.VT_ARRAY) != 0)
                                {
                                    byte[] temparray = ReadArrayValue(bodyBytes, ref index, cbSize);
                                    dataRow[iCol] = temparray;
                                }
                                break;

                        }

                    }
                }
            }
            // The table is always the fourth entry, matching the placeholder path and
            // GroupMessageBag's index 3.
            m0001Bag.MessageData.Add(table);
            return m0001Bag;
        }

        /// <summary>
        /// Rejects a negative size or one that runs past the end of the buffer before reading. For
        /// example, with 10 bytes left a cbSize of 12 throws InvalidDataException and index is not
        /// moved.
        /// </summary>
        private static byte[] ReadArrayValue(byte[] bodyBytes, ref int index, int cbSize)
        {
            if (cbSize < 0 || cbSize > bodyBytes.Length - index)
            {
                throw new InvalidDataException();
            }
            return ParseUtility.ReadByteArray(bodyBytes, ref index, cbSize);
        }

        public override void ToBytes(WelneTro.UiMessage.UiMessageBag bag, System.IO.Stream stream)
        {
            throw new NotSupportedException();
        }


        /// <summary>
        /// Returns null if either bag is missing or failed, or if either lacks a DataTable at index
        /// 3. Otherwise it copies each row of the back table into the front table with ImportRow,
        /// then changes and returns bagFront itself. Entries 0 to 2 keep the front bag's values.
        /// </summary>
        public override WelneTro.UiMessage.UiMessageBag GroupMessageBag(WelneTro.UiMessage.UiMessageBag bagFront, WelneTro.UiMessage.UiMessageBag bagBack)
        {
            if (bagFront == null || bagBack == null
                || bagFront.Head.ErrorCode.IsFailed()
                || bagBack.Head.ErrorCode.IsFailed())
            {
                return null;
            }


            DataTable tableFront = bagFront.MessageData[3] as DataTable;
            DataTable talbeBack = bagBack.MessageData[3] as DataTable;

            if (tableFront == null || talbeBack == null)
            {
                return null;
            }
            foreach (DataRow dataRow in talbeBack.Rows)
            {
                tableFront.ImportRow(dataRow);
            }
            bagFront.MessageData[3] = tableFront;
            // Taking the back bag's HasFollowMsg lets the merged bag report whether more messages
            // are still to come.
            bagFront.Head.HasFollowMsg = bagBack.Head.HasFollowMsg;
            return bagFront;
        }

    }




}
