/*
 * Parses command 0x0002F001 bodies into point data. The bag's MessageData gets a class ID, a
 * time-difference int and a List<DevicePoint> built from a counted run of device records. Each
 * record is a device index, a device type and an ID, followed by a value whose length depends on
 * the type. GetDevicePointValue must therefore leave byteIndex at the end of each value for the
 * next record to line up.
 */
using System;
using System.Collections.Generic;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using UiMessage = WelneTro.UiMessage;
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessageDeviceStruct;



namespace WelneTro.UiMessageSerializer0002_0003
{
   class MessageBagSerializer0x0002f001 : UiMessage.Serializer
   {


      #region Serializer抽象接口
      /// <summary>
      /// 消息包类ID
      /// </summary>
      public override int[] SerializeCommandIDs
      {
         get
         {

            return new int[] { 0x0002F001 };
         }
      }

      /// <summary>
      /// 反序列化消息包内容
      /// </summary>
      /// <param name="head"></param>
      /// <param name="bodyBytes"></param>
      /// <returns></returns>
      public override UiMessage.UiMessageBag ParseBody(UiMessage.MessageHead head, byte[] bodyBytes)
      {
         //点对数据大端统一格式： 序列化类ID （int）+时间差（int）+消息包数目（int） +（ 设备索引（int）+设备类型（int）+ 点对标识（int）+点对数据结构 +设备索引（int）+设备类型（int）+点对标识（int）+点对数据结构 ）+...
         UiMessage.UiMessageBag pointDatasBag = new UiMessage.UiMessageBag(head);
         // Replaces any MessageData list the constructor set up, so the bag holds exactly the
         // three items added below.
         pointDatasBag.MessageData = new List<object>();
         int byteIndex = 0;
         pointDatasBag.MessageData.Add(UiMessage.ParseUtility.ReadUiClassID(bodyBytes, ref byteIndex));//序列化类ID
         pointDatasBag.MessageData.Add(UiMessage.ParseUtility.ReadInt32(bodyBytes, ref byteIndex));//时间差（已废弃）
         // A count of zero or less skips the loop and yields an empty point list.
         int mjNum = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref byteIndex);

         List<DevicePoint> points = new List<DevicePoint>();
         for (int i = 0; i < mjNum; i++)
         {
            DevicePoint p = new DevicePoint();

            p.DeviceIndex = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref byteIndex);
            p.DeviceType = UiMessage.ParseUtility.ReadUiClassID(bodyBytes, ref byteIndex);
            p.ID = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref byteIndex);
            // startIndex marks where the typed value begins. Once GetDevicePointValue advances
            // byteIndex past the value, the exact bytes it consumed are copied into DataBytes. For
            // example, a value read from index 40 to 48 gives an 8-byte DataBytes.
            int startIndex = byteIndex;
            p.DeviceData = DevicePoint.GetDevicePointValue(p.DeviceType, bodyBytes, ref byteIndex);
            p.DataBytes = new byte[byteIndex - startIndex];
            Array.Copy(bodyBytes, startIndex, p.DataBytes, 0, p.DataBytes.Length);
            points.Add(p);

         }
         pointDatasBag.MessageData.Add(points);

         return pointDatasBag;
      }

      #endregion

   }
}
