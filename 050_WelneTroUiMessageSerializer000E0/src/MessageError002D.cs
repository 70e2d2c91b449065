/*
 * Decoders for command IDs in the 0x000F range turn a body byte array into a UiMessageBag; every
 * ToBytes here is empty and writes nothing. Two parsers use a running offset to read
 * count-prefixed groups into nested dictionaries keyed by integer index and then by DateTime, with
 * the values cast to ResponseError. Groups that repeat a key are merged into the existing entry.
 * For a repeated DateTime the first value is kept. Two other parsers read fixed positions
 * directly, without an offset variable.
 */
using System;
using System.Collections.Generic;
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessage;
using System.IO;

namespace WelneTro.UiMessageSerializer000E_000F
{
    public class MessageBagSerializer0x000F0003 : Serializer
    {
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            // The whole body is read as one Int32, which is stored at MessageData[0].
            UiMessageBag bag = new UiMessageBag(head);
            int bodyOffSet = 0;
            int transactionId = ParseUtility.ReadInt32(bodyBytes, ref bodyOffSet);
            bag.MessageData.Add(transactionId);
            return bag;
        }

        #region IMessageSerializer 成员

        public override int[] SerializeCommandIDs
        {
            get { return new int[] { 0x000F0003 }; }
        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {

        }

        #endregion
    }


	public class MessageBagSerializer0x000F0101 : Serializer
	{
		public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
		{
			UiMessageBag bag = new UiMessageBag(head);
			
			Dictionary<int, Dictionary<DateTime, ResponseError>> times = 
				new Dictionary<int, Dictionary<DateTime, ResponseError>>();
			
			Dictionary<DateTime, ResponseError> errors;
			
			int bodyOffSet = 0;
			
			// Layout: group count, then per group a subIndex, a pair count and that many
			// DateTime/Int32 pairs.
			int timesCount = ParseUtility.ReadInt32(bodyBytes, ref bodyOffSet);
			for (int i = 0; i < timesCount; i++) 
			{
				int subIndex = ParseUtility.ReadInt32(bodyBytes, ref bodyOffSet);
				
				// A repeated subIndex adds to the existing dictionary instead of calling Add
				// again, which would throw ArgumentException.
				if(!times.TryGetValue(subIndex, out errors))
				{
					errors = new Dictionary<DateTime, ResponseError>();
					
					times.Add(subIndex, errors);
				}
				
				int errorsCount = ParseUtility.ReadInt32(bodyBytes, ref bodyOffSet);
				for (int j = 0; j < errorsCount; j++) 
				{
					DateTime time = ParseUtility.ReadDateTime(bodyBytes, ref bodyOffSet);
					// Casting an int to an enum does not check that the value is a defined member,
					// so any Int32 is kept.
					ResponseError error = (ResponseError)ParseUtility.ReadInt32(bodyBytes, ref bodyOffSet);
					
					// The pair has already been read, so skipping a duplicate keeps the offset
					// aligned; for (t,1) followed by (t,5), t maps to 1.
					if(!errors.ContainsKey(time))
					{
						errors.Add(time, error);
					}
				}
			}

			bag.MessageData.Add(times);
			
			return bag;
		}
		
		public override int[] SerializeCommandIDs
		{
			get { return new int[]{ 0x000F0101 }; }
		}
		
		public override void ToBytes(UiMessageBag bag, Stream stream)
		{
			
		}
	}

	internal class MessageBagSerializer0x000F0002 : Serializer
	{
		public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
		{
			UiMessageBag bag = new UiMessageBag(head);
			
			// Reads at fixed offsets 0, 8 and 12, with 4 used as the step and index starting at 1
			// because slot 0 is read as an Int64.
			int sizeofInt32 = 4;
			
			int index = 1;

			
			bag.MessageData.Add(ParseUtility.ToInt64(bodyBytes, 0));

			index++;
			bag.MessageData.Add(ParseUtility.ToInt32(bodyBytes, sizeofInt32 * index));

			index++;
			bag.MessageData.Add(ParseUtility.ToInt32(bodyBytes, sizeofInt32 * index));
			
			return bag;
		}
		
		public override int[] SerializeCommandIDs
		{
			get { return new int[] { 0x000F0002 }; }
		}
		
		public override void ToBytes(UiMessageBag bag, Stream stream)
		{
			
		}
	}

	public class MessageBagSerializer0x000F0100 : Serializer
	{
		public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
		{
			UiMessageBag bag = new UiMessageBag(head);
			
			Dictionary<int, Dictionary<int, Dictionary<DateTime, ResponseError>>> NodeInfo = 
				new Dictionary<int, Dictionary<int, Dictionary<DateTime, ResponseError>>> ();
			
			Dictionary<int, Dictionary<DateTime, ResponseError>> Dya;
			
			Dictionary<DateTime, ResponseError> Error;
			
			int bodyOffSet = 0;
			
			// count is read before the group count, and ends up at MessageData[0] with the map at
			// MessageData[1].
			int count = ParseUtility.ReadInt32(bodyBytes, ref bodyOffSet);
			
			int nodeInfoCount = ParseUtility.ReadInt32(bodyBytes, ref bodyOffSet);
			for (int i = 0; i < nodeInfoCount; i++) 
			{
				int Index = ParseUtility.ReadInt32(bodyBytes, ref bodyOffSet);
				
				// A repeated Index merges into the existing inner map, and a repeated SubIndex
				// below merges the same way.
				if(!NodeInfo.TryGetValue(Index, out Dya)){
					
					Dya = new Dictionary<int, Dictionary<DateTime, ResponseError>> ();
					
					NodeInfo.Add(Index, Dya);
				}
				
				int DyaCount = ParseUtility.ReadInt32(bodyBytes, ref bodyOffSet);
				for (int j = 0; j < DyaCount; j++) 
				{
					int SubIndex = ParseUtility.ReadInt32(bodyBytes, ref bodyOffSet);
					
					
					if(!Dya.TryGetValue(SubIndex, out Error)){
						
						Error = new Dictionary<DateTime, ResponseError> ();
						
						Dya.Add(SubIndex, Error);
					}
					
					int eventsCount = ParseUtility.ReadInt32(bodyBytes, ref bodyOffSet);
					for (int k = 0; k < eventsCount; k++) 
					{
						DateTime eventTime = ParseUtility.ReadDateTime(bodyBytes, ref bodyOffSet);
						ResponseError responseError = (ResponseError)ParseUtility.ReadInt32(bodyBytes, ref bodyOffSet);
						
						// For a repeated eventTime the first ResponseError is kept, and later
						// pairs are consumed and ignored.
						if(!Error.ContainsKey(eventTime)){
							Error.Add(eventTime, responseError);
						}
					}
				}
			}
			
			bag.MessageData.Add(count);
			bag.MessageData.Add(NodeInfo);
			
			return bag;
		}
		
		public override int[] SerializeCommandIDs
		{
			get { return new int[]{ 0x000F0100 }; }
		}
		
		public override void ToBytes(UiMessageBag bag, Stream stream)
		{
			
		}
	}
	
	/// <summary>
	/// Same fixed-offset layout as 0x000F0002: an Int64 read at 0, then Int32 values at 8 and 12.
	/// </summary>
	public class MessageBagSerializer0x000F0001 : Serializer
	{
		public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
		{
			UiMessageBag bag = new UiMessageBag(head);
			
			int sizeofInt32 = 4;
			
			int index = 1;

			
			bag.MessageData.Add(ParseUtility.ToInt64(bodyBytes, 0));

			index++;
			bag.MessageData.Add(ParseUtility.ToInt32(bodyBytes, sizeofInt32 * index));

			index++;
			bag.MessageData.Add(ParseUtility.ToInt32(bodyBytes, sizeofInt32 * index));
			
			return bag;
		}
		
		public override int[] SerializeCommandIDs
		{
			get { return new int[] { 0x000F0001 }; }
		}
		
		public override void ToBytes(UiMessageBag bag, Stream stream)
		{
			
		}
	}
}
