/*
 * Message bag whose body is a list of objects, converted to and from bytes by the
 * IPWMessageBagParser that PWMessageBagParserManager registers for the head's MsgID. BodyToBytes
 * and ParseBody look the parser up and throw ArgumentException when none is registered. ToBytes
 * writes the head, then the body, then overwrites the head's body-length field with the real body
 * size.
 */
using System;
using WelneTro.Communication;
using System.IO;
using System.Collections.Generic;

namespace WelneTro.ProcessWatcher.Communication
{
    public class PWMessageBag : MessageBag<PWMessageHead>
    {
        #region Constructors
        public PWMessageBag(PWMessageHead pwMessageHead)
            : base(pwMessageHead)
        {
            this.MessageData = new List<object>();
        }

        public PWMessageBag(int messageID)
            : this(new PWMessageHead(messageID))
        {
        }
        #endregion

        #region Properties
        /// <summary> 消息包数据
        /// </summary>
        public List<object> MessageData { get; set; }
        #endregion

        #region Methods
        public override byte[] BodyToBytes()
        {
            PWMessageBagParserManager pwMessageBagParserManager = PWMessageBagParserManager.SingleInstance;
            IPWMessageBagParser pwMessageBagParser;
            MemoryStream memoryStream = new MemoryStream();

            if (pwMessageBagParserManager.TryGetMsgParser(MessageBagHead.MsgID, out pwMessageBagParser))
            {
                pwMessageBagParser.BodyToBytes(memoryStream, this.MessageData);
            }
            else
            {
                throw new ArgumentException(string.Format("没找到指定的消息解析器(0x{0:X})", MessageBagHead.MsgID));
            }

            return memoryStream.ToArray();
        }

        public override void ParseBody(byte[] bodyByteArray)
        {
            PWMessageBagParserManager pwMessageBagParserManager = PWMessageBagParserManager.SingleInstance;
            IPWMessageBagParser pwMessageBagParser;

            if (pwMessageBagParserManager.TryGetMsgParser(MessageBagHead.MsgID, out pwMessageBagParser))
            {
                int offSet = 0;
                // Parsing starts at offset 0 of the body and appends values to MessageData in the
                // order the parser reads them.
                pwMessageBagParser.ParseBody(this.MessageData, bodyByteArray, ref offSet);

            }
            else
            {
                throw new ArgumentException(string.Format("没找到指定的消息解析器(0x{0:X})", MessageBagHead.MsgID));
            }
        }

        public override byte[] ToBytes()
        {
            byte[] bodyBytes = BodyToBytes();

            MemoryStream memoryStream = new MemoryStream();
            memoryStream.WriteObject(MessageBagHead.ToBytes());
            memoryStream.WriteObject(bodyBytes);
            
            //
            // 回写主体长度
            //
            if (bodyBytes.Length > 0)
            {
                // For an empty body, the length field keeps whatever MessageBagHead.ToBytes wrote.
                // Otherwise the stream seeks to BodyLengthOffSet and writes the length there, so a
                // 12-byte body puts 12 into the head. ToArray returns the whole stream regardless
                // of the current position.
                memoryStream.Seek(MessageBagHead.BodyLengthOffSet, SeekOrigin.Begin);
                memoryStream.WriteObject(bodyBytes.Length);
            }

            return memoryStream.ToArray();
        }
        #endregion
    }
}
