/*
 * Parses command 0x00030011 bodies into a Dictionary<int, bool> from member to state, when the
 * head's error code counts as success. Each of count entries is a member int and an error code. A
 * boolean follows only when the code is NoError. ToBytes writes nothing.
 */
using System.IO;
using WelneTro.UiMessage;
using UiMessage = WelneTro.UiMessage;
using WelneTro.MessageCommonStruct;

namespace WelneTro.UiMessageSerializer0002_0003
{
   class MessageBagSerializer0x00030011 : UiMessage.Serializer
   {

      #region 实现接口
      public override int[] SerializeCommandIDs
      {
         get { return new int[] { 0x00030011 }; }
      }

      /// <summary>
      /// 消息包内容解析
      /// </summary>
      /// <param name="head">消息包包头</param>
      /// <param name="bodyBytes">消息包内容字节数组</param>
      /// <returns></returns>
      public override UiMessage.UiMessageBag ParseBody(UiMessage.MessageHead head, byte[] bodyBytes)
      {
         UiMessage.UiMessageBag bag = new UiMessage.UiMessageBag(head);
         // On failure no dictionary is added, and the bag carries only the head.
         if (ResultCodeEnumJudgeHelper.IsSucceeded(head.ErrorCode))
         {
            int byteIndex = 0;
            int count = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref byteIndex);
            System.Collections.Generic.Dictionary<int, bool> result = new System.Collections.Generic.Dictionary<int, bool>();
            for (int i = 0; i < count; i++)
            {
               int member = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref byteIndex);
               ResponseError errorCode = (ResponseError)UiMessage.ParseUtility.ReadInt32(bodyBytes, ref byteIndex);
               // Failed entries carry no state bytes, so they are skipped. For example, entries
               // (3, NoError, true) and (4, other code) give {3: true}.
               if (errorCode == ResponseError.NoError)
               {
                  bool state = UiMessage.ParseUtility.ReadBoolean(bodyBytes, ref byteIndex);
                  // Dictionary.Add throws ArgumentException if the same member appears twice with
                  // NoError.
                  result.Add(member, state);
               }
            }
            bag.MessageData.Add(result);
         }
         return bag;
      }

      public override void ToBytes(UiMessage.UiMessageBag bag, Stream stream)
      {
      }

      #endregion

   }
}
