// Stands in for the platform server's removal of one cell of a map object (0xA000A, answered
// with 0xB000A), as 003's MapTemplateManager sends it before a template replaces a map's cells:
// the map's class id and id, then the cell key (16 bytes) and the cell number.
using System.Collections.Generic;
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessage;

namespace WelneTro.UiServer
{
    public partial class UiServerStandIn
    {
        private void DeleteCell(ClientInfo client, UiMessageBag bag, byte[] body)
        {
            int offset = 0;
            UiObjectIdentity map = body.ReadUiObjectIdentity(ref offset);
            body.ReadByteArray(ref offset, 16);
            long indexID = body.ReadInt64(ref offset);
            List<StoredCell> cells = GetCells(map);
            bool removed = cells != null && cells.RemoveAll(c => c.IndexID == indexID) > 0;
            ReplyBody(client, bag, removed ? ResponseError.ErrorCode_OK : ResponseError.ErrorCode_ObjectNotExist, new byte[0]);
        }
    }
}
