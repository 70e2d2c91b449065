/*
 * Builds and reads the fixed 20-byte head of a message bag. ToBytes writes the fixed marker,
 * VERSION, OrderID, MsgID and BodyLength as five 32-bit values, and ParseHead reads them back in
 * the same order. ParseHead returns null whenever the bytes cannot be a head. ResultCode is never
 * serialized, so IsSucceeded on a parsed head reflects the OK that the constructor sets.
 */
using System;
using System.IO;
using System.Linq;
using WelneTro.Communication;

namespace WelneTro.ProcessWatcher.Communication
{
    public class PWMessageHead : MessageBagHead
    {   
        public const int FIX_HEAD = 0x0EFFF111;                    
        public const int MSG_HEAD_LENGTH = 20;
        public const int HeadLength = MSG_HEAD_LENGTH;
        public const int CHECK_CODE_LENGTH = 0;
        public const float VERSION = 1.00f;
        
        public PWResultCode ResultCode { get; set; }

        public PWMessageHead( int messageID ) : base( messageID ) 
        {
            this.ResultCode = PWResultCode.OK;
        }

        /// <summary>
        /// BodyLength is the fifth 32-bit field that ToBytes writes, so it starts at byte 16 of the
        /// head (4 × 4).
        /// </summary>
        public override int BodyLengthOffSet
        {
            get
            {
                return 16;
            }
        }

        public override bool IsSucceeded
        {
            get 
            {
                return PWResultCodeHelper.IsOK(this.ResultCode);
            }
        }

        /// <summary>
        /// The write order here must match the read order in ParseHead; swapping two writes would
        /// shift every field after them.
        /// </summary>
        public override byte[] ToBytes()
        {
            MemoryStream stream = new MemoryStream();
            BaseParseUtility.WriteObject( stream, PWMessageHead.FIX_HEAD);
            BaseParseUtility.WriteObject( stream, PWMessageHead.VERSION );
            BaseParseUtility.WriteObject( stream, this.OrderID );
            BaseParseUtility.WriteObject( stream, this.MsgID );            
            BaseParseUtility.WriteObject( stream, this.BodyLength );
            return stream.ToArray();
        }

        /// <summary>
        /// Returns null and logs a message when bytes is null, is not exactly MSG_HEAD_LENGTH long,
        /// or does not start with FIX_HEAD. The version that is read is stored but not compared
        /// with VERSION.
        /// </summary>
        public static PWMessageHead ParseHead( byte[] bytes )
        {
            PWMessageHead head = null;
            if ( bytes != null )
            {
                if ( bytes.Length == PWMessageHead.MSG_HEAD_LENGTH )   //这里不验证 CheckCode;
                {   
                    int offSet = 0;
                    int fixHead = BaseParseUtility.ReadInt32( bytes, ref offSet );
                    if ( fixHead == PWMessageHead.FIX_HEAD )
                    {   
                        float versioon = BaseParseUtility.ReadSingle( bytes, ref offSet );
                        int orderId = BaseParseUtility.ReadInt32( bytes, ref offSet );
                        int msgId = BaseParseUtility.ReadInt32( bytes, ref offSet );
                        int bodyLength = BaseParseUtility.ReadInt32( bytes, ref offSet );
                        
                        // MsgID goes through the constructor, so the parsed head's ResultCode
                        // starts as OK.
                        head = new PWMessageHead( msgId );
                        head.Version = versioon;
                        head.OrderID = orderId;
                        head.BodyLength = bodyLength;
                    }
                    else
                    {
                        TestHelper.OutputMsg( string.Format("消息协议头不正确, 收到的协议头: {0:X}", fixHead), true );
                    }
                }
                else
                {
                    TestHelper.OutputMsg( string.Format("消息头组包里数据字节长度不等于消息头固有长度, 数据长度: {0}; 消息头固有长度: {1}", bytes.Length, MSG_HEAD_LENGTH), true );
                }
            }
            else
            {
                TestHelper.OutputMsg( "消息头组包里数据字节为空", true );
            }
            return head;
        }
    }
}
