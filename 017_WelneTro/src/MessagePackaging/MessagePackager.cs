/*
 * Reassembles messages from a byte stream split into arbitrary chunks: a fixed-length head is
 * collected, HeadChecker turns it into a head object, BodyLengthParser derives the body length
 * from it, and the body, check code included, is collected next. IsHeadReading selects the phase
 * and m_bytesCountRead counts its bytes; both persist across calls, so one message can span many
 * chunks. HeadChecker and BodyLengthParser must be set before feeding data, or every head fails. A
 * complete message is verified, announced through PackageSucceeded, and leftover bytes are fed
 * back in; failures go through RaisePackageFailed, which returns to the head phase and drops the
 * rest of the chunk.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelneTro.MessagePackaging
{
    /// <summary>
    /// 检验码位置
    /// </summary>
    public enum CheckCodePosition
    { Begin, End, None }

    /// <summary>
    /// 通信数据消息打包器
    /// </summary>
    /// <typeparam name="TMessageHead"></typeparam>
    public class MessagePackager<TMessageHead> where TMessageHead : class
    {
        /// <summary>
        /// 头数组
        /// </summary>
        public byte[] HeadArray { get; private set; }

        /// <summary>
        /// 体数组
        /// </summary>
        public byte[] BodyArray { get; private set; }

        /// <summary>
        /// 头长度
        /// </summary>
        public int HeadLength { get; private set; }

        /// <summary>
        /// 体长度
        /// </summary>
        public int BodyLength { get; private set; }

        /// <summary>
        /// 校验码长度
        /// </summary>
        public int CheckCodeLength { get; private set; }

        /// <summary>
        /// 是否正在读取头数据
        /// </summary>
        public bool IsHeadReading { get; private set; }

        /// <summary>
        /// 是否正在读取体数据
        /// </summary>
        public bool IsBodyReading { get; private set; }
        /// <summary>
        /// Bytes gathered so far for the current phase, head or body; it is reset to 0 when the
        /// head completes, when a message completes and on every failure, so one counter serves
        /// both phases.
        /// </summary>
        private int m_bytesCountRead = 0;
        /// <summary>
        /// 检查码位置
        /// </summary>
        public CheckCodePosition CheckCodeOrigin { get; private set; }
        /// <summary>
        /// 消息头解析方法
        /// </summary>
        public Func<byte[], TMessageHead> HeadChecker { get; set; }
        /// <summary>
        /// 消息体长度解析方法
        /// </summary>
        public Func<TMessageHead, int> BodyLengthParser { get; set; }
        /// <summary>
        /// Head object for the message being assembled; null after HeadChecker means the head was
        /// rejected.
        /// </summary>
        private TMessageHead m_messageHead = null;
        /// <summary>
        /// Receives head plus body with the check code removed, then the check code bytes, and
        /// returns whether the message is valid; when unset, SumCheck is used instead, and neither
        /// runs when CheckCodeLength is 0.
        /// </summary>
        public Func<byte[], byte[], bool> MessageChecker { get; set; }

        /// <summary>
        /// Backing delegate for PackageFailed, changed only through the compare-and-swap loops in
        /// the accessors below.
        /// </summary>
        private EventHandler<MessagePackageEventArgs> _PackageFailed;
        /// <summary>
        /// 数据包处理失败事件
        /// </summary>
        public event EventHandler<MessagePackageEventArgs> PackageFailed
        {
            add
            {
                EventHandler<MessagePackageEventArgs> handler = _PackageFailed;
                EventHandler<MessagePackageEventArgs> assumed;

                // Combine with a snapshot, then install the result only if the field still holds
                // that snapshot; otherwise retry with the newly seen value, so a concurrent add or
                // remove is not overwritten.
                do
                {
                    assumed = handler;
                    EventHandler<MessagePackageEventArgs> temp = (EventHandler<MessagePackageEventArgs>)Delegate.Combine(assumed, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler<MessagePackageEventArgs>>(ref _PackageFailed, temp, assumed);
                } while (handler != assumed);
            }
            remove
            {
                EventHandler<MessagePackageEventArgs> handler = _PackageFailed;
                EventHandler<MessagePackageEventArgs> assumed;

                // Same compare-and-swap retry as add, using Delegate.Remove.
                do
                {
                    assumed = handler;
                    EventHandler<MessagePackageEventArgs> temp = (EventHandler<MessagePackageEventArgs>)Delegate.Remove(assumed, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler<MessagePackageEventArgs>>(ref _PackageFailed, temp, assumed);
                } while (handler != assumed);
            }
        }

        /// <summary>
        /// 数据包处理失败事件触发方法
        /// </summary>
        /// <param name="e"></param>
        private void OnPackageFailed(MessagePackageEventArgs e)
        {
            if (_PackageFailed != null)
                _PackageFailed(this, e);
        }

        private EventHandler<MessagePackagSuceededEventArgs<TMessageHead>> _PackageSucceeded;

        /// <summary>
        /// 数据包处理完成后触发事件
        /// </summary>
        public event EventHandler<MessagePackagSuceededEventArgs<TMessageHead>> PackageSucceeded
        {
            add
            {
                EventHandler<MessagePackagSuceededEventArgs<TMessageHead>> handler = _PackageSucceeded;
                EventHandler<MessagePackagSuceededEventArgs<TMessageHead>> assumed;

                // Same lock-free compare-and-swap pattern as the PackageFailed accessors.
                do
                {
                    assumed = handler;
                    EventHandler<MessagePackagSuceededEventArgs<TMessageHead>> temp = (EventHandler<MessagePackagSuceededEventArgs<TMessageHead>>)Delegate.Combine(assumed, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler<MessagePackagSuceededEventArgs<TMessageHead>>>(ref _PackageSucceeded, temp, assumed);
                } while (handler != assumed);
            }
            remove
            {
                EventHandler<MessagePackagSuceededEventArgs<TMessageHead>> handler = _PackageSucceeded;
                EventHandler<MessagePackagSuceededEventArgs<TMessageHead>> assumed;

                do
                {
                    assumed = handler;
                    EventHandler<MessagePackagSuceededEventArgs<TMessageHead>> temp = (EventHandler<MessagePackagSuceededEventArgs<TMessageHead>>)Delegate.Remove(assumed, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler<MessagePackagSuceededEventArgs<TMessageHead>>>(ref _PackageSucceeded, temp, assumed);
                } while (handler != assumed);
            }
        }

        /// <summary>
        /// 数据包处理完成事件触发方法
        /// </summary>
        private void OnPackageSucceeded(MessagePackagSuceededEventArgs<TMessageHead> e)
        {
            if (_PackageSucceeded != null)
                _PackageSucceeded(this, e);
        }

        /// <summary>
        /// 通信消息包构造器
        /// </summary>
        /// <param name="headLength">头长度</param>
        /// <param name="checkCodeLength">检查码长度</param>
        /// <param name="checkCodePosition">检查码位置</param>
        public MessagePackager(int headLength, int checkCodeLength = 0, CheckCodePosition checkCodePosition = CheckCodePosition.End)
        {
            HeadLength = headLength;
            // The head buffer is allocated once and refilled for every message, whereas
            // MessageWhole in the success event is a fresh copy.
            HeadArray = new byte[HeadLength];
            CheckCodeLength = checkCodeLength;
            CheckCodeOrigin = checkCodePosition;
            // Start in the head phase; the body phase is entered only after a head is accepted.
            IsHeadReading = true;
            IsBodyReading = false;
        }

        /// <summary>
        /// 按照指定数组打包信息
        /// </summary>
        /// <param name="messageByteArray">被打包消息数组</param>
        public void PackageMessage(byte[] messageByteArray)
        {
            try
            {
                // A null or empty chunk is ignored and leaves the assembly state unchanged.
                if (messageByteArray == null || messageByteArray.Length <= 0)
                    return;

                int messageByteArrayLength = messageByteArray.Length;
                // Cursor into the chunk, advanced past the head part and then the body part;
                // whatever lies beyond it after a message completes belongs to the next message.
                int messageByteArrayIndex = 0;
                int packageDataLength = 0;

                if (IsHeadReading)
                {
                    // Take only what the head still lacks; e.g. HeadLength 8 with 5 already read
                    // and a 10-byte chunk copies 3 bytes, completes the head and leaves index 3
                    // for the body.
                    packageDataLength = Math.Min(HeadLength - m_bytesCountRead, messageByteArrayLength - messageByteArrayIndex);
                    if (packageDataLength > 0)
                    {
                        Buffer.BlockCopy(messageByteArray, messageByteArrayIndex, HeadArray, m_bytesCountRead, packageDataLength);
                        messageByteArrayIndex += packageDataLength;
                        m_bytesCountRead += packageDataLength;
                    }
                    else if (packageDataLength < 0)
                    {
                        // 处理失败
                        RaisePackageFailed("读取字节数为负(发生在打包消息头时)");
                        return;
                    }
                    if (m_bytesCountRead == HeadLength)
                    {
                        // Reset so the same counter now measures body bytes.
                        m_bytesCountRead = 0;
                        m_messageHead = null;
                        // Without a HeadChecker the head stays null, so every head is rejected
                        // just below.
                        if (HeadChecker != null)
                            m_messageHead = HeadChecker(HeadArray);

                        if (m_messageHead == null)
                        {
                            // 处理失败
                            RaisePackageFailed("校验消息头失败");
                            return;
                        }
                        if (BodyLengthParser != null)
                        {
                            // The parsed length covers the payload plus any check code, since the
                            // check code is later cut from the end or start of the body.
                            BodyLength = BodyLengthParser(m_messageHead);
                            if (BodyLength < 0)
                            {
                                // 处理失败
                                RaisePackageFailed("指示的消息体数据长度小于0");
                                return;
                            }
                            // The body buffer starts empty and grows as bytes arrive, so a large
                            // declared length is not allocated up front; a fresh array per message
                            // also means earlier event arguments are never overwritten.
                            BodyArray = new byte[0];
                            IsHeadReading = false;
                        }
                        else
                        {
                            //处理失败
                            RaisePackageFailed("未设置消息体长度解析器");
                            return;
                        }
                    }
                    else if (m_bytesCountRead > HeadLength)
                    {
                        //处理失败
                        RaisePackageFailed("消息头读取了太多数据");
                        return;
                    }
                }

                // Not an else branch, so body bytes in the same chunk as the head's last byte are
                // handled in this same call.
                if (!IsHeadReading)
                {
                    // A zero-length body skips copying and falls straight to the completion check,
                    // so a head-only message completes without further data.
                    if (BodyLength > 0 && messageByteArrayLength > messageByteArrayIndex)
                    {
                        // E.g. BodyLength 10 with 4 read and 20 bytes left in the chunk copies 6,
                        // leaving 14 for the next message.
                        packageDataLength = Math.Min(BodyLength - m_bytesCountRead, messageByteArrayLength - messageByteArrayIndex);
                        if (packageDataLength > 0)
                        {
                            // Grow first so BodyArray has room at offset m_bytesCountRead for this
                            // copy.
                            EnsureBodyCapacity(m_bytesCountRead + packageDataLength);
                            Buffer.BlockCopy(messageByteArray, messageByteArrayIndex, BodyArray, m_bytesCountRead, packageDataLength);
                            messageByteArrayIndex += packageDataLength;
                            m_bytesCountRead += packageDataLength;
                        }
                        else if (packageDataLength < 0)
                        {
                            // 处理失败
                            RaisePackageFailed("读取字节数为负(发生在打包消息体时)");
                            return;
                        }
                    }

                    // All declared body bytes have arrived, so verify and emit the message.
                    if (BodyLength >= 0 && BodyLength == m_bytesCountRead)
                    {
                        // 经验证的消息
                        bool messageChecked = true;
                        byte[] b1, b2;
                        // 每条消息的检查码
                        byte[] checkCode = new byte[0];

                        if (CheckCodeLength > 0)
                        {
                            // 消息体数组中从有效消息体起始位置到检查码后面的长度
                            int temp = BodyLength - CheckCodeLength;

                            // b1 becomes the payload without the check code: Begin skips the
                            // leading CheckCodeLength bytes, while End and also None take the
                            // leading BodyLength - CheckCodeLength bytes. E.g. BodyLength 10,
                            // CheckCodeLength 4, End gives payload bytes 0..5 and check code bytes
                            // 6..9.
                            b1 = new byte[temp];
                            if (CheckCodeOrigin == CheckCodePosition.Begin)
                            {
                                // 从1至检查码结束的数组
                                Buffer.BlockCopy(BodyArray, CheckCodeLength, b1, 0, temp);
                            }
                            else
                            {
                                // 从0开始的数组
                                Buffer.BlockCopy(BodyArray, 0, b1, 0, temp);
                            }
                        }
                        else
                        {
                            //不存在检验码
                            b1 = BodyArray;
                        }

                        // b2 is head followed by payload, the exact bytes the check code covers;
                        // with HeadLength 8, BodyLength 10 and CheckCodeLength 4 it is 14 bytes
                        // long.
                        if (CheckCodeLength > 0 && BodyLength >= CheckCodeLength)
                        {
                            // 消息体数据总长度 减去 检查码长度
                            int temp = BodyLength - CheckCodeLength;
                            // 当前端发送数据不带数据体时,有检查码无数据
                            checkCode = new byte[CheckCodeLength];
                            // 不包括消息体检查码组成的消息数组
                            b2 = new byte[HeadLength + temp];

                            if (CheckCodeOrigin == CheckCodePosition.Begin)
                            {
                                Buffer.BlockCopy(BodyArray, 0, checkCode, 0, CheckCodeLength);
                            }
                            else
                            {
                                Buffer.BlockCopy(BodyArray, temp, checkCode, 0, CheckCodeLength);
                            }
                            // 头+体
                            Buffer.BlockCopy(HeadArray, 0, b2, 0, HeadArray.Length);
                            // Skip the payload copy when the body consists of the check code
                            // alone.
                            if (b1.Length > 0)
                                Buffer.BlockCopy(b1, 0, b2, HeadArray.Length, temp);

                            if (MessageChecker != null)
                            {
                                messageChecked = MessageChecker(b2, checkCode);
                            }
                            else
                            {
                                // Default verification when no MessageChecker is set.
                                messageChecked = SumCheck(b2, checkCode);
                            }
                        }

                        // messageChecked is still true when there is no check code, so such
                        // messages pass unverified.
                        if (messageChecked)
                        {
                            // BodyArray still holds the check code in its place, so MessageWhole
                            // is head plus body as received.
                            byte[] MessageWhole = new byte[HeadArray.Length + BodyArray.Length];
                            int i = 0;
                            // 头
                            Buffer.BlockCopy(HeadArray, 0, MessageWhole, i, HeadArray.Length);
                            i += HeadArray.Length;
                            // 体
                            Buffer.BlockCopy(BodyArray, 0, MessageWhole, i, BodyArray.Length);
                            i += BodyArray.Length;

                            // 抛出完整消息
                            MessagePackagSuceededEventArgs<TMessageHead> args = new MessagePackagSuceededEventArgs<TMessageHead>(
                                m_messageHead, b1, checkCode, MessageWhole);
                            // 打包成功,导致打包状态反置
                            OnPackageSucceeded(args);
                            // Handlers run before this reset; afterwards the packager waits for a
                            // new head.
                            IsHeadReading = true;
                            m_bytesCountRead = 0;

                            // Leftover bytes are fed back recursively, so a chunk holding several
                            // messages raises one success event per message in order, each
                            // recursion copying the remainder.
                            if (messageByteArrayLength > messageByteArrayIndex)
                            {
                                packageDataLength = messageByteArrayLength - messageByteArrayIndex;
                                byte[] leaveByteArray = new byte[packageDataLength];
                                // 再验证后续的数据是否完整 length + index 在原数组中的索引位置
                                Buffer.BlockCopy(messageByteArray, messageByteArrayIndex, leaveByteArray, 0, packageDataLength);
                                PackageMessage(leaveByteArray);
                            }
                        }
                        else
                        {
                            // 收到的消息校验失败 也就是 检验失败 
                            RaisePackageFailed("消息校验失败");
                            return;
                        }
                    }
                    else
                    {
                        // The body is still incomplete; unless the state is inconsistent, simply
                        // wait for the next chunk.
                        if (BodyLength < 0)
                        {
                            // 处理失败
                            RaisePackageFailed("指示的消息体数据长度小于0");
                            return;
                        }
                        else if (m_bytesCountRead > BodyLength) // 长度
                        {
                            // 处理失败
                            RaisePackageFailed("消息体读取了太多数据");
                            return;
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // Exceptions from HeadChecker, BodyLengthParser, MessageChecker or
                // PackageSucceeded handlers all end here and are reported as a failure, which also
                // resets the state.
                RaisePackageFailed(string.Format("打包发生了未预料异常:{0}", exp.Message));
            }
        }

        /// <summary>
        /// 按已收到的数据扩充消息体数组,最终长度等于消息体长度
        /// </summary>
        /// <param name="required">需要的长度</param>
        private void EnsureBodyCapacity(int required)
        {
            if (BodyArray.Length >= required)
                return;

            // Doubling capped at BodyLength; e.g. with BodyLength 1000, requests of 100 then 150
            // give arrays of 100 then 200. Because the last request equals BodyLength, the final
            // array length is exactly BodyLength, which MessageWhole relies on.
            int capacity = Math.Min(BodyLength, Math.Max(required, BodyArray.Length * 2));
            byte[] grown = new byte[capacity];
            // Only the bytes already filled need preserving.
            Buffer.BlockCopy(BodyArray, 0, grown, 0, m_bytesCountRead);
            BodyArray = grown;
        }

        /// <summary>
        /// 触发打包失败事件
        /// </summary>
        /// <param name="packageLog"></param>
        private void RaisePackageFailed(string packageLog)
        {
            // Reset before raising, so the next bytes fed in are treated as the start of a fresh
            // head.
            m_bytesCountRead = 0;
            IsHeadReading = true;
            OnPackageFailed(
            new MessagePackageEventArgs(packageLog, 0));
        }

        /// <summary>
        /// 求和检验码
        /// </summary>
        /// <param name="messageArrayWithoutCheckCode">包含消息头的消息</param>
        /// <param name="checkCodeArray">四位检验码</param>
        /// <returns></returns>
        private bool SumCheck(byte[] messageArrayWithoutCheckCode, byte[] checkCodeArray)
        {
            bool result = false;

            if (messageArrayWithoutCheckCode != null && checkCodeArray != null)
            {
                // 消息长度累加求和结果
                int checkSumResult = 0;
                // Sum of the unsigned byte values as an int, e.g. bytes 1, 2, 3 sum to 6.
                foreach (var item in messageArrayWithoutCheckCode)
                {
                    checkSumResult += item;
                }

                // 转换检查码
                byte[] checkCode;
                // A check code shorter than 4 bytes is zero-padded at the end; only the first 4
                // bytes of a longer one are compared, read in BitConverter's platform byte order.
                // E.g. 0x34, 0x12 becomes 0x00001234 on little-endian hardware.
                if (checkCodeArray.Length < 4)
                {
                    checkCode = new byte[4];
                    Buffer.BlockCopy(checkCodeArray, 0, checkCode, 0, checkCodeArray.Length);
                }
                else
                {
                    checkCode = checkCodeArray;
                }
                // 验证检查码
                result = checkSumResult == BitConverter.ToInt32(checkCode, 0);
            }

            // False when either array is null.
            return result;
        }

    }
}
