/*
 * Converts UI message bags to and from message body bytes, one serializer class per command ID.
 * Each class derives from Serializer and reports the command it handles through
 * SerializeCommandIDs. Some classes override ParseBody, which reads the body from offset 0 into a
 * new UiMessageBag built from the head. ToBytes writes a bag's MessageData entries to a stream
 * strictly by index, so callers must fill MessageData in the positional order and with the types
 * each ToBytes casts to. One writer also pulls a static byte array from
 * MessageBagSerializer0x00040001 into its output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WelneTro.UiObject;
using WelneTro.UiMessage;
using WelneTro.MessageCommonStruct;

/***
 *	生成代码勿动
 *  1. 如有问题，请找生成源码的负责人
 */
namespace WelneTro.UiMessageSerializer0004_0005
{
    //物品更新包
    public class MessageBagSerializer0x00051001 : Serializer
    {
        /// <summary>
        /// The array holds one ID, 331777, which is 0x00051001 in hex and matches the class name;
        /// every serializer here follows the same pattern, for example 327696 is 0x00050010.
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            get { return new int[] { 331777 }; }
        }

        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            // bodyBytes is never read here, so the bag is built from the head alone, whatever the
            // body contains.
            return new UiMessageBag(head);
        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
        }
        
    }
    
    
    //房间绑定的武器列表
    public class MessageBagSerializer0x00050010 : Serializer
    {
        public override int[] SerializeCommandIDs
        {
            get { return new int[] { 327696 }; }
        }

        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag uimb = new UiMessageBag(head);
            int offset = 0;
            
            // The body starts with a 32-bit count read from offset 0. offset is passed by ref, so
            // the next read continues right after the count.
            int count = ParseUtility.ReadInt32(bodyBytes, ref offset);
            // The count is passed on to ReadUiNameObject, and its result becomes the single
            // MessageData entry, at index 0.
            uimb.MessageData.Add(ParseUtility.ReadUiNameObject(bodyBytes, ref offset, count));
            
            return uimb;
        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
        }
        
    }
    
    
    //房间信息列表更新包
    public class MessageBagSerializer0x0005000B : Serializer
    {
        public override int[] SerializeCommandIDs
        {
            get { return new int[] { 327691 }; }
        }

        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            return new UiMessageBag(head);
        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
        }
        
    }
    
    
    //请求勾导中刷新背包
    public class MessageBagSerializer0x0005000A : Serializer
    {
        public override int[] SerializeCommandIDs
        {
            get { return new int[] { 327690 }; }
        }

        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            return new UiMessageBag(head);
        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
        }
        
    }
    
    //TryEnterScene
	public class MessageBagSerializer0x00040009 : Serializer
	{

		public override int[] SerializeCommandIDs
		{
			get { return new int[] { 262153 }; }
		}
		
		/// <summary>
		/// MessageData indices 0 to 9 are written in index order. Each entry is hard-cast, so a
		/// wrong type at any index throws at that cast, after the earlier fields have already gone
		/// to the stream.
		/// </summary>
		public override void ToBytes(UiMessageBag bag, Stream stream)
		{
			//场景ID
			ParseUtility.WriteObject(stream,(int)bag.MessageData[0]);
			//场景类型
			ParseUtility.WriteObject(stream,(int)bag.MessageData[1]);
			//样貌数据流
			ParseUtility.WriteObject(stream,(byte[])bag.MessageData[2]);
			// Indices 3 to 6 are four strings written back to back, between the appearance bytes
			// and the weapon ID.
			ParseUtility.WriteObject(stream,(string)bag.MessageData[3]);
			ParseUtility.WriteObject(stream,(string)bag.MessageData[4]);
			ParseUtility.WriteObject(stream,(string)bag.MessageData[5]);
			ParseUtility.WriteObject(stream,(string)bag.MessageData[6]);
			//武器id
			ParseUtility.WriteObject(stream,(int)bag.MessageData[7]);
			//进入场景方式
			ParseUtility.WriteObject(stream,(int)bag.MessageData[8]);
			//物品数据
			ParseUtility.WriteObject(stream,(byte[])bag.MessageData[9]);
			// This field is not taken from the bag. It is the static LOGOINFO array of
			// MessageBagSerializer0x00040001, written as its length followed by its bytes.
			byte[] bytesField10 = MessageBagSerializer0x00040001.LOGOINFO;
			ParseUtility.WriteObject(stream, bytesField10.Length);
			ParseUtility.WriteObject(stream, bytesField10);
			//是否带了宠物列表
			if (bag.MessageData.Count > 10)
			{
				// The pet list is stored at MessageData index 10 but is written after LOGOINFO. It
				// is sent only when the bag holds 11 or more entries, so a bag of exactly 10
				// entries ends with LOGOINFO.
				ParseUtility.WriteObject(stream,(int[])bag.MessageData[10]);
			}
		}
	}
    //MapEnter
	public class MessageBagSerializer0x00040008 : Serializer
	{

		public override int[] SerializeCommandIDs
		{
			get { return new int[] { 262152 }; }
		}
		
		public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
		{
			//进入自己所创建的房间
			return null;
		}

		public override void ToBytes(UiMessageBag bag, Stream stream)
		{
			UiMessageBag bag258Msg = bag;
			// If the bag has fewer than 4 entries, nothing is written and the stream is left
			// unchanged.
			if (bag.MessageData.Count >= 4)
			{
				UiClassID classField0 = (UiClassID)bag258Msg.MessageData[0];
				int intField1 = (int)bag258Msg.MessageData[1];
				string strField2 = (string)bag258Msg.MessageData[2];
				// Unlike the hard casts above, "as" gives null when entry 3 is not a
				// List<UiPrivilegeID>, so a wrong type at this index does not throw.
				List<UiPrivilegeID> listField3 = bag258Msg.MessageData[3] as List<UiPrivilegeID>;
				
				ParseUtility.WriteObject(stream, classField0);
				ParseUtility.WriteObject(stream, intField1);
				ParseUtility.WriteObject(stream, strField2);
				// A null list leaves out both the count and the items, so the body ends after the
				// string. An empty list still writes a count of 0.
				if (listField3 != null)
				{
					ParseUtility.WriteObject(stream, listField3.Count);
					foreach (UiPrivilegeID item in listField3)
					{
						// Each privilege is written as its underlying int value, after the count
						// written above.
						ParseUtility.WriteObject(stream, (int)item);
					}
				}
			}
		}
	}
    //MapEnter
	public class MessageBagSerializer0x00040007 : Serializer
	{

		public override int[] SerializeCommandIDs
		{
			get { return new int[] { 262151 }; }
		}
		
		public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
		{
			//进入自己所创建的房间
			return null;
		}

		/// <summary>
		/// The layout matches MessageBagSerializer0x00040008 except that the third field is an int
		/// instead of a string. It has the same four-entry guard and the same optional privilege
		/// list.
		/// </summary>
		public override void ToBytes(UiMessageBag bag, Stream stream)
		{
			UiMessageBag bag258Msg = bag;
			if (bag.MessageData.Count >= 4)
			{
				UiClassID classField0 = (UiClassID)bag258Msg.MessageData[0];
				int intField1 = (int)bag258Msg.MessageData[1];
				int intField2 = (int)bag258Msg.MessageData[2];
				List<UiPrivilegeID> listField3 = bag258Msg.MessageData[3] as List<UiPrivilegeID>;
				
				ParseUtility.WriteObject(stream, classField0);
				ParseUtility.WriteObject(stream, intField1);
				ParseUtility.WriteObject(stream, intField2);
				if (listField3 != null)
				{
					ParseUtility.WriteObject(stream, listField3.Count);
					foreach (UiPrivilegeID item in listField3)
					{
						ParseUtility.WriteObject(stream, (int)item);
					}
				}
			}
		}
	}
    //ObserverAwayRequest
	public class MessageBagSerializer0x00040005 : Serializer
	{

		public override int[] SerializeCommandIDs
		{
			get { return new int[] { 262149 }; }
		}
		
		public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
		{
			//离开场景
			return null;
		}

		public override void ToBytes(UiMessageBag bag, Stream stream)
		{
			UiMessageBag uiMessageBag = bag;
			// The body is the single identity taken from index 0.
			ParseUtility.WriteObject(stream, (UiObjectIdentity)uiMessageBag.MessageData[0]);
		}
	}
    //GameLoadSituation
	public class MessageBagSerializer0x00040103 : Serializer
	{

		public override int[] SerializeCommandIDs
		{
			get { return new int[] { 262403 }; }
		}
		
		public override void ToBytes(UiMessageBag bag, Stream stream)
		{
			// Nothing is written for an empty bag or a null array. Otherwise the data is
			// length-prefixed: a 3-byte array writes the length 3 and then those 3 bytes.
			if (bag.MessageData.Count > 0)
			{
				byte[] bytesField0 = (byte[])bag.MessageData[0];
				if (bytesField0 != null)
				{
					ParseUtility.WriteObject(stream, bytesField0.Length);
					ParseUtility.WriteObject(stream, bytesField0);
				}
			}
		}
	}
	public class MessageBagSerializer0x00040004 : Serializer
	{

		public override int[] SerializeCommandIDs
		{
			get { return new int[] { 262148 }; }
		}
		
		public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
		{
			return new UiMessageBag(head);
		}

		public override void ToBytes(UiMessageBag bag, Stream stream)
		{
			// Indices 0, 1 and 2 must all be strings. They are written in that order with no count
			// or separator added here.
			ParseUtility.WriteObject(stream,(string)bag.MessageData[0]);
			ParseUtility.WriteObject(stream,(string)bag.MessageData[1]);
			ParseUtility.WriteObject(stream,(string)bag.MessageData[2]);
		}
	}
    //GameAreaLoadProgress
	public class MessageBagSerializer0x00040102 : Serializer
	{

		public override int[] SerializeCommandIDs
		{
			get { return new int[] { 262402 }; }
		}
		
		public override void ToBytes(UiMessageBag bag, Stream stream)
		{
			// The logic is the same as in MessageBagSerializer0x00040103: nothing for an empty bag
			// or a null array, otherwise the length followed by the bytes.
			if (bag.MessageData.Count > 0)
			{
				byte[] bytesField0 = (byte[])bag.MessageData[0];
				if (bytesField0 != null)
				{
					ParseUtility.WriteObject(stream, bytesField0.Length);
					ParseUtility.WriteObject(stream, bytesField0);
				}
			}
		}
	}
    //AddAISkill
	public class MessageBagSerializer0x0004000F : Serializer
	{

		public override int[] SerializeCommandIDs
		{
			get { return new int[] { 262159 }; }
		}
		
		public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
		{
			//添加AI技能
			return null;
		}

		public override void ToBytes(UiMessageBag bag, Stream stream)
		{
			UiMessageBag bag271Msg = bag;
			// The body is the single string at index 0.
			ParseUtility.WriteObject(stream, (string)bag271Msg.MessageData[0]);
		}
	}
    //TryEnterSceneSuccess
	public class MessageBagSerializer0x00040003 : Serializer
	{

		public override int[] SerializeCommandIDs
		{
			get { return new int[] { 262147 }; }
		}
		
		public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
		{
			UiMessageBag uiMessageBag = new UiMessageBag(head);
			int offset = 0;
			// The body holds one DateTime read from offset 0, and ToBytes writes index 0 with the
			// same type, so both directions use a one-entry bag holding a DateTime.
			DateTime dField1 = ParseUtility.ReadDateTime(bodyBytes, ref offset);
			uiMessageBag.MessageData.Add(dField1);
			return uiMessageBag;
		}

		public override void ToBytes(UiMessageBag bag, Stream stream)
		{
			UiMessageBag uiMessageBag = bag;
			ParseUtility.WriteObject(stream, (DateTime)uiMessageBag.MessageData[0]);
		}
	}
    //GameData
	public class MessageBagSerializer0x00040101 : Serializer
	{

		public override int[] SerializeCommandIDs
		{
			get { return new int[] { 262401 }; }
		}
		
		public override void ToBytes(UiMessageBag bag, Stream stream)
		{
		}
	}
    //背包内物品Attribute更新包
    public class MessageBagSerializer0x00050008 : Serializer
	{
		public override int[] SerializeCommandIDs
		{
			get { return new int[] {327688 }; }
		}
		public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
		{
			UiMessageBag uiMessageBag = new UiMessageBag(head);
			int offset = 0;
			// Three int32 values are read in sequence: the class ID (cast to UiClassID), an index,
			// and the number of privilege pairs that follow.
			UiClassID uiCidField0 = (UiClassID)ParseUtility.ReadInt32(bodyBytes, ref offset);
			int uiIndexField1 = ParseUtility.ReadInt32(bodyBytes, ref offset);
			int countField2 = ParseUtility.ReadInt32(bodyBytes, ref offset);
			Dictionary<UiPrivilegeID, bool> dicField3 = new Dictionary<UiPrivilegeID, bool>();
			// Each pair is two int32 values, a privilege ID and then a flag. A count of zero or
			// less reads no pairs and leaves the dictionary empty.
			for (int i = 0; i < countField2; i++)
			{
				UiPrivilegeID privilegeID = (UiPrivilegeID)ParseUtility.ReadInt32(bodyBytes, ref offset);
				// The flag is true only for exactly 1, so 0, 2 or -1 all give false.
				bool flag = ParseUtility.ReadInt32(bodyBytes, ref offset) == 1;
				// For a repeated ID the first flag wins, but both pairs are still read so the
				// offset stays aligned. For example, pairs (7,1) then (7,0) give {7: true}.
				if (!dicField3.ContainsKey(privilegeID))
					dicField3.Add(privilegeID, flag);
			}
			// Results are stored by position: index 0 is the class ID, index 1 is the index and
			// index 2 is the dictionary.
			uiMessageBag.MessageData.Add(uiCidField0);
			uiMessageBag.MessageData.Add(uiIndexField1);
			uiMessageBag.MessageData.Add(dicField3);
			return uiMessageBag;
		}
		public override void ToBytes(UiMessageBag bag, Stream stream)
		{
		}
	}
    //TryEnterSceneFail
	public class MessageBagSerializer0x0004000E : Serializer
	{

		public override int[] SerializeCommandIDs
		{
			get { return new int[] { 262158 }; }
		}
		
		public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
		{
			return new UiMessageBag(head);
		}

		public override void ToBytes(UiMessageBag bag, Stream stream)
		{
			UiMessageBag uiMessageBag = bag;
			// Entry 0 is hard-cast to List<uint>. It is written as a count followed by each uint,
			// so an empty list writes only the count 0.
			List<uint> listField0 = (List<uint>)uiMessageBag.MessageData[0];
			ParseUtility.WriteObject(stream, listField0.Count);
			foreach (uint item in listField0)
			{
				ParseUtility.WriteObject(stream, item);
			}
		}
	}
    //ObserverAwayResponse
	public class MessageBagSerializer0x00040002 : Serializer
	{

		public override int[] SerializeCommandIDs
		{
			get { return new int[] { 262146 }; }
		}
		
		public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
		{
			//离开场景
			return null;
		}

		public override void ToBytes(UiMessageBag bag, Stream stream)
		{
			UiMessageBag uiMessageBag = bag;
			// Two strings are written from indices 0 and 1, in that order.
			ParseUtility.WriteObject(stream, (string)uiMessageBag.MessageData[0]);
			ParseUtility.WriteObject(stream, (string)uiMessageBag.MessageData[1]);
		}
	}
    //GameCmd
	public class MessageBagSerializer0x00040100 : Serializer
	{

		public override int[] SerializeCommandIDs
		{
			get { return new int[] { 262400 }; }
		}
		
		public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
		{
			return new UiMessageBag(head);
		}

		public override void ToBytes(UiMessageBag bag, Stream stream)
		{
		}
	}
    //背包内物品Privilege更新包
    public class MessageBagSerializer0x00050007 : Serializer
	{
		public override int[] SerializeCommandIDs
		{
			get { return new int[] {327687 }; }
		}
		public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
		{
			UiMessageBag uiMessageBag = new UiMessageBag(head);
			int offset = 0;
			// The layout is parsed exactly as in MessageBagSerializer0x00050008: class ID, index,
			// pair count, then privilege/flag pairs in which the first duplicate wins and only 1
			// means true.
			UiClassID uiCidField0 = (UiClassID)ParseUtility.ReadInt32(bodyBytes, ref offset);
			int uiIndexField1 = ParseUtility.ReadInt32(bodyBytes, ref offset);
			int countField2 = ParseUtility.ReadInt32(bodyBytes, ref offset);
			Dictionary<UiPrivilegeID, bool> dicField3 = new Dictionary<UiPrivilegeID, bool>();
			for (int i = 0; i < countField2; i++)
			{
				UiPrivilegeID privilegeID = (UiPrivilegeID)ParseUtility.ReadInt32(bodyBytes, ref offset);
				bool flag = ParseUtility.ReadInt32(bodyBytes, ref offset) == 1;
				if (!dicField3.ContainsKey(privilegeID))
					dicField3.Add(privilegeID, flag);
			}
			uiMessageBag.MessageData.Add(uiCidField0);
			uiMessageBag.MessageData.Add(uiIndexField1);
			uiMessageBag.MessageData.Add(dicField3);
			return uiMessageBag;
		}
		public override void ToBytes(UiMessageBag bag, Stream stream)
		{
		}
	}
    //BuyItem
	public class MessageBagSerializer0x00040012 : Serializer
	{

		public override int[] SerializeCommandIDs
		{
			get { return new int[] { 262162 }; }
		}
		
		public override void ToBytes(UiMessageBag bag, Stream stream)
		{
			// Two ints are written from indices 0 and 1, in that order, with no length prefix.
			ParseUtility.WriteObject(stream, (int)bag.MessageData[0]);
			ParseUtility.WriteObject(stream, (int)bag.MessageData[1]);
		}
	}
    //EnterAreaRequest
	public class MessageBagSerializer0x0004000D : Serializer
	{

		public override int[] SerializeCommandIDs
		{
			get { return new int[] { 262157 }; }
		}
		
		public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
		{
			//进入地表的请求（只允许引擎根据具体情况发送）
			return new UiMessageBag(head);
		}

		public override void ToBytes(UiMessageBag bag, Stream stream)
		{
			UiMessageBag bag273Msg = bag;
			
			// Two bools are written from indices 0 and 1. Each is hard-cast, so both entries must
			// be present and boxed as bool.
			ParseUtility.WriteObject(stream, (bool)bag273Msg.MessageData[0]);
			ParseUtility.WriteObject(stream, (bool)bag273Msg.MessageData[1]);
		}
	}
}
