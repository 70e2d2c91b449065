/*
 * Frames process messages for sending and extracts them from a receive buffer. The singleton's
 * constructor scans loaded assemblies, plus dlls in the base directory that reference this
 * assembly, and keeps one codec per command ID. ToBytes writes the head and the codec's body,
 * fixes the length field and appends the byte sum. AnalyseData aligns on the marker, waits for a
 * whole frame, checks the sum and hands the body to the codec.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;

namespace WelneTro.BaseProcessIsolationMessage
{
    /// <summary>
    /// 按命令号找 IProcessMessage 编解码器, 并按 头 + 体 + 4字节累加校验码 组包/拆包.
    /// 编解码器取自已加载的程序集和程序目录下引用本程序集的 dll; 没有编解码器的命令(如保活)消息体为空.
    /// </summary>
    public class ProcessMessageParserManager
    {
        public const int CHECK_CODE_LENGTH = 4;

        /// <summary>
        /// The lock guards only creation; the dictionary is filled in the constructor and only read
        /// afterwards.
        /// </summary>
        private static readonly object s_Lock = new object();
        private static ProcessMessageParserManager s_SingleInstance;

        private readonly Dictionary<int, IProcessMessage> m_ParserDic = new Dictionary<int, IProcessMessage>();

        public static ProcessMessageParserManager SingleInstance
        {
            get
            {
                // Two first callers share one instance, so the scan runs once.
                lock (s_Lock)
                {
                    if (s_SingleInstance == null)
                    {
                        s_SingleInstance = new ProcessMessageParserManager();
                    }
                }
                return s_SingleInstance;
            }
        }

        private ProcessMessageParserManager()
        {
            // The simple name of this assembly, compared against each dll's assembly references.
            string myName = typeof(IProcessMessage).Assembly.GetName().Name;
            List<Assembly> assemblies = AppDomain.CurrentDomain.GetAssemblies().ToList();
            try
            {
                // Metadata is checked before loading, so unrelated dlls are not loaded. An
                // exception stops the remaining files but keeps what was already found.
                foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
                {
                    if (ReferencesAssembly(file, myName))
                    {
                        string name = AssemblyName.GetAssemblyName(file).Name;
                        // A dll whose name is already loaded is skipped, so the same assembly is
                        // not loaded twice.
                        if (!assemblies.Any(a => a.GetName().Name == name))
                        {
                            assemblies.Add(Assembly.LoadFrom(file));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                TestHelper.OutputMsg("加载进程消息解析器出错，原因：" + ex.Message, true);
            }

            foreach (Assembly assembly in assemblies)
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    // When some types fail to load, the ones that did load are still scanned.
                    types = ex.Types.Where(t => t != null).ToArray();
                }
                catch
                {
                    // Any other failure skips the whole assembly.
                    continue;
                }
                foreach (Type type in types)
                {
                    // Activator.CreateInstance needs a public parameterless constructor on each
                    // concrete codec.
                    if (typeof(IProcessMessage).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface)
                    {
                        IProcessMessage parser = Activator.CreateInstance(type) as IProcessMessage;
                        // The first codec seen for a command ID wins, and later ones with that ID
                        // are ignored, so assembly order decides.
                        if (!m_ParserDic.ContainsKey(parser.GetCommandID()))
                        {
                            m_ParserDic.Add(parser.GetCommandID(), parser);
                        }
                    }
                }
            }
        }

        private static bool ReferencesAssembly(string file, string assemblyName)
        {
            try
            {
                // PEReader reads metadata without loading the assembly. A dll without .NET
                // metadata returns false.
                using (FileStream fs = File.OpenRead(file))
                using (PEReader pe = new PEReader(fs))
                {
                    if (!pe.HasMetadata)
                    {
                        return false;
                    }
                    MetadataReader md = pe.GetMetadataReader();
                    foreach (AssemblyReferenceHandle handle in md.AssemblyReferences)
                    {
                        if (md.GetString(md.GetAssemblyReference(handle).Name) == assemblyName)
                        {
                            return true;
                        }
                    }
                }
            }
            catch
            {
            }
            // An unreadable or malformed file counts as not referencing the assembly.
            return false;
        }

        public bool TryGetParser(int cmdID, out IProcessMessage parser)
        {
            return m_ParserDic.TryGetValue(cmdID, out parser);
        }

        /// <summary>
        /// 组包; 消息头的长度字段按实际消息体回写
        /// </summary>
        public byte[] ToBytes(ProcessMessageBag bag)
        {
            MemoryStream stream = new MemoryStream();
            // The head goes first with its current length field, because the real length is known
            // only after the body is written.
            stream.Write(bag.Head.ToBytes(), 0, ProcessMessageHead.HeaderLength);
            IProcessMessage parser;
            if (TryGetParser(bag.CmdID, out parser))
            {
                // A command without a codec, such as keep-alive, gets an empty body.
                parser.ToBytes(bag, stream);
            }
            // A 20-byte head and a 12-byte body give a stream length of 32, so DataLenght becomes
            // 12.
            bag.Head.DataLenght = (int)stream.Length - ProcessMessageHead.HeaderLength;
            // Offset 16 is the length field, the fifth 4-byte value of the head.
            stream.Seek(16, SeekOrigin.Begin);
            ParseUtility.WriteObject(stream, bag.Head.DataLenght);
            stream.Seek(0, SeekOrigin.End);
            // The sum covers the head, with its corrected length, and the body, then goes on as 4
            // more bytes. The frame is therefore 20 + body + 4 bytes long.
            bag.CheckCode = CalcCheckCode(stream.ToArray());
            ParseUtility.WriteObject(stream, bag.CheckCode);
            return stream.ToArray();
        }

        /// <summary>
        /// 从接收缓冲里取出一包; 返回 true 表示消耗了数据(包可能因校验失败为 null), false 表示需要更多数据
        /// </summary>
        public bool AnalyseData(List<byte> receiveData, out ProcessMessageBag msgBag)
        {
            msgBag = null;
            // Returns false while even the 4-byte marker is incomplete.
            if (receiveData.Count < ProcessMessageHead.FixHeaderLenth)
                return false;
            // 丢掉固定头之前的字节
            while (BitConverter.ToUInt32(receiveData.GetRange(0, ProcessMessageHead.FixHeaderLenth).ToArray(), 0) != ProcessMessageHead.FixHeader)
            {
                // Drops one byte at a time until the first four read as the marker. If fewer than
                // four remain, it waits for more data.
                receiveData.RemoveAt(0);
                if (receiveData.Count < ProcessMessageHead.FixHeaderLenth)
                    return false;
            }
            // The marker is found, but the head is still incomplete.
            if (receiveData.Count < ProcessMessageHead.HeaderLength)
                return false;

            ProcessMessageHead head = ProcessMessageHead.ParseHeader(receiveData.GetRange(0, ProcessMessageHead.HeaderLength).ToArray());
            // A negative length cannot belong to a real head. Removing the marker makes the next
            // call search for the next one.
            if (head.DataLenght < 0)
            {
                receiveData.RemoveRange(0, ProcessMessageHead.FixHeaderLenth);
                return true;
            }
            // Long arithmetic keeps a huge length from overflowing the sum.
            if ((long)receiveData.Count < (long)head.DataLenght + ProcessMessageHead.HeaderLength + CHECK_CODE_LENGTH)
                return false;

            int length = ProcessMessageHead.HeaderLength + head.DataLenght;
            byte[] frame = receiveData.GetRange(0, length + CHECK_CODE_LENGTH).ToArray();
            // The frame is removed before the check, so a frame with a bad sum is dropped and true
            // is returned with msgBag null.
            receiveData.RemoveRange(0, length + CHECK_CODE_LENGTH);
            byte[] checkArray = new byte[length];
            Buffer.BlockCopy(frame, 0, checkArray, 0, length);
            // A 24-byte head and body whose bytes sum to 1500 must be followed by DC 05 00 00 on a
            // little-endian machine.
            if (BitConverter.ToInt32(frame, length) != CalcCheckCode(checkArray))
            {
                TestHelper.OutputMsg(string.Format("进程消息(0x{0:X})校验失败", head.CmdID), true);
                return true;
            }

            byte[] body = new byte[head.DataLenght];
            Buffer.BlockCopy(frame, ProcessMessageHead.HeaderLength, body, 0, body.Length);
            IProcessMessage parser;
            if (TryGetParser(head.CmdID, out parser))
            {
                msgBag = parser.ParseBody(head, body);
            }
            else
            {
                // Without a codec, the bag keeps only the head, and MessageData stays empty.
                msgBag = new ProcessMessageBag(head);
            }
            return true;
        }

        private static int CalcCheckCode(byte[] buffers)
        {
            // Sums unsigned byte values into an int: bytes 0x33 and 0xDD give 272. Past about 8.4
            // million bytes of 0xFF, the sum wraps in the default unchecked context.
            int sum = 0;
            for (int i = 0; i < buffers.Length; i++)
            {
                sum += buffers[i];
            }
            return sum;
        }
    }
}
