/*
 * Registers the parser for the SelectTreeNode message ID. BodyToBytes writes no bytes, and
 * ParseBody reads none and leaves offSet unchanged, so a bag of this ID carries only its head.
 */
using System.Collections.Generic;
using System.IO;
using WelneTro.Communication;

namespace WelneTro.ProcessWatcher.Communication.PWMessageBags
{
    public class PWMessageBagParser0x00010002 : IPWMessageBagParser
    {
        public int[] PWMessageIDs
        {
            get { return new int[]{ (int)PWMessageIDDefine.SelectTreeNode }; }
        }

        public void BodyToBytes( Stream stream, List<object> pwMessageBagData )
        {
        }

        public void ParseBody( List<object> pwMessageBagData, byte[] bodyByteArray, ref int offSet )
        {
            if ( bodyByteArray == null || bodyByteArray.Length == 0 ) return;
        }
    }
}
