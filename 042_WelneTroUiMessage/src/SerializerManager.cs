/*
 * Loads serializer types from assemblies listed in Config/UiMessageConfig.xml under the
 * application path. It registers each serializer under the command IDs it declares, then sends
 * parsing, bag grouping and encoding to the serializer registered for a message's command ID.
 * Loading runs in the constructor, so the other methods see only serializers found then or added
 * later through Register. Lookups that find no serializer return null or false rather than
 * throwing. ToBytes builds the outgoing packet as head, body and a trailing 4-byte check code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Linq;

namespace WelneTro.UiMessage
{
    public class SerializerManager
    {
        public static SerializerManager Manager;

        /// <summary>
        /// Maps command ID to serializer; one serializer may sit under several IDs, but each ID
        /// holds exactly one serializer.
        /// </summary>
        protected Dictionary<Int32, Serializer> _dicSerializers = new Dictionary<int, Serializer>();
        public SerializerManager()
        {
            InitDefaultSerializer();
        }

        /// <summary>
        /// Returns without loading anything when ApplicationPath is unset or the config cannot be
        /// read; the working directory is switched to the application path while the config and
        /// assemblies load.
        /// </summary>
        protected virtual void InitDefaultSerializer()
        {
            if (UiMessageBag.ApplicationPath == null) return;
            String path = Path.Combine(UiMessageBag.ApplicationPath, "Config", "UiMessageConfig.xml");
            XElement xe = null;
            String save = Environment.CurrentDirectory;
            Environment.CurrentDirectory = UiMessageBag.ApplicationPath;
            try
            {
                // A missing or malformed file is reported through TestHelper and leaves xe null.
                xe = XElement.Load(path);
            }
            catch
            {
                TestHelper.OutputErrorMsg(String.Format("读取消息配置文件{0}", path), true);
            }
            if (xe == null)
            {
                // Restores the previous working directory before returning early.
                Environment.CurrentDirectory = save;
                return;
            }
            Assembly assembly = null;
            foreach (XElement xe2 in xe.Elements("dll"))
            {
                // Each dll element must carry a FileName attribute, which is resolved against the
                // application path.
                String fileName = xe2.Attribute("FileName").Value;

                try
                {
                    try
                    {
                        try
                        {
                            assembly = Assembly.LoadFrom(Path.Combine(UiMessageBag.ApplicationPath, fileName));
                        }
                        catch (Exception e)
                        {
                            TestHelper.OutputErrorMsg(String.Format("载入Dll失败:{0}", e.Message), true);
                        }

                        //找到所有的类型， 执行注册
                        try
                        {
                            foreach (Type type in assembly.GetTypes())
                            {
                                // IsAssignableFrom also matches Serializer itself and abstract
                                // subclasses; those cannot be instantiated and are skipped.
                                if (typeof(Serializer).IsAssignableFrom(type) && !type.IsAbstract)
                                {
                                    // Needs a public parameterless constructor; an exception here
                                    // is reported and stops the scan of this assembly's remaining
                                    // types.
                                    Object serializer = Activator.CreateInstance(type);
                                    Register((Serializer)serializer);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            TestHelper.OutputErrorMsg(String.Format("创建类型失败:{0}", e.Message), true);
                        }
                    }
                    catch (Exception e)
                    {
                        TestHelper.OutputErrorMsg(String.Format("读取DLL文件{0}失败, 原因:{1}", Path.Combine(UiMessageBag.ApplicationPath, fileName), e.Message), true);
                    }
                }
                finally
                {
                    if (save != null)
                    {
                        Environment.CurrentDirectory = save;
                    }
                }
            }
        }


        /// <summary>
        /// Dictionary.Add throws ArgumentException when an ID is already registered, so two
        /// serializers cannot claim the same command ID; IDs added before the duplicate stay
        /// registered.
        /// </summary>
        public virtual void Register(Serializer serializer)
        {
            Int32[] idList = serializer.SerializeCommandIDs;
            foreach (Int32 id in idList)
            {
                _dicSerializers.Add(id, serializer);
            }
        }

        /// <summary>
        /// Returns null when no serializer owns head.CommandID or when the serializer itself yields
        /// null.
        /// </summary>
        public virtual UiMessageBag ParseBody(MessageHead head, Byte[] bodyBytes)
        {
            Serializer serializer = null;
            UiMessageBag  bag =null;
            if (_dicSerializers.TryGetValue(head.CommandID, out serializer))
            {
                bag = serializer.ParseBody(head, bodyBytes);
                if (bag != null)
                {
                    // Keeping the raw body lets ToBytes resend it unchanged instead of serializing
                    // the bag again.
                    bag.SourceBodyData = bodyBytes;
                }
            }
            return bag;
        }

        public virtual UiMessageBag GroupMessageBag(UiMessageBag bagFront, UiMessageBag bagBack)
        {
            Serializer serializer = null;
            // Grouping is only tried for two bags with the same command ID; mismatched IDs or an
            // unregistered ID give null.
            if (bagFront.Head.CommandID == bagBack.Head.CommandID
                && _dicSerializers.TryGetValue(bagFront.Head.CommandID, out serializer))
            {
                return serializer.GroupMessageBag(bagFront, bagBack);
            }

            return null;
        }

        /// <summary>
        /// 该命令的序列化器是否实现了组包方法
        /// </summary>
        public virtual bool CanGroupMessageBag(int commandID)
        {
            Serializer serializer;
            // Reflection finds the public GroupMessageBag method on the runtime type; its
            // declaring type differs from Serializer only when a subclass overrides it.
            return _dicSerializers.TryGetValue(commandID, out serializer)
                && serializer.GetType().GetMethod("GroupMessageBag").DeclaringType != typeof(Serializer);
        }

        /// <summary>
        /// Returns null when no serializer is registered for the bag's command ID.
        /// </summary>
        public virtual Byte[] ToBytes(UiMessageBag bag)
        {
            int CheckCodeLength = 4;
            Serializer serializer;
            if (!_dicSerializers.TryGetValue(bag.Head.CommandID, out serializer))
            {
                return null;
            }

            MemoryStream ms_body = new MemoryStream();
            Byte[] headBytes = bag.Head.ToBytesV3();
            // A bag that came from ParseBody reuses its original body bytes rather than calling
            // the serializer.
            if (bag.SourceBodyData != null )
            {
                ParseUtility.WriteObject(ms_body, bag.SourceBodyData);
            }
            else
            {
                serializer.ToBytes(bag, ms_body);
            }
            Byte[] bodyBytes = ms_body.ToArray();
            // Bit 0 of Property marks compression; the body length and check code below are taken
            // from the compressed bytes.
            if (((int)bag.Head.Property & 1) == 1)
            {
                bodyBytes = CommonUtility.Compress(bodyBytes);
            }
            // Layout is head, body, then a 4-byte check code; for example a 10-byte body gives
            // headBytes.Length + 14 bytes.
            Byte[] buffer = new byte[headBytes.Length + bodyBytes.Length + CheckCodeLength];

            Buffer.BlockCopy(headBytes, 0, buffer, 0, headBytes.Length);
            Buffer.BlockCopy(bodyBytes, 0, buffer, headBytes.Length, bodyBytes.Length);

            //更新Length信息
            bag.Head.BodyLength = bodyBytes.Length;
            // Overwrites the length slot in the copied head, the 4 bytes just before
            // MessageHead.HeadLength, so the head carries the final body size.
            Buffer.BlockCopy(ParseUtility.GetBytes(bag.Head.BodyLength), 0, buffer, MessageHead.HeadLength - 4, CheckCodeLength);

            //计算检验值
            bag.CheckCode = ParseUtility.CalcCheckCode(buffer);
            // The check code is computed while its own 4 trailing bytes are still zero, and is
            // then written into them.
            byte[] checkBytes = ParseUtility.GetBytes(bag.CheckCode);

            //更新整个包
            Buffer.BlockCopy(checkBytes, 0, buffer, buffer.Length - CheckCodeLength, CheckCodeLength);
            return buffer;
        }

    }

}
