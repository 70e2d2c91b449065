/*
 * Serializes a map canvas, its selected items or its item groups into a binary template. The
 * template holds an int type tag, then two more ints for class and subclass in device templates,
 * then an int pair count, then for each pair a binding mark followed by a length-prefixed item
 * block. The canvas data is read as alternating entries: the even entry is parsed as a GraphicItem
 * to choose the mark, and the odd entry is copied as the payload. Pairs are written one at a time
 * through a callback chain, because a device-point mark may have to wait for a server reply before
 * the next pair can start. When the chain ends, the filled MemoryStream goes to a completion
 * action, which either writes a file or hands the stream to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using WelneTro.MapCtrl;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessageCommonStruct;
using WelneTro.Utility.MultiLanguage;
using VCom.Windows;
using MapTemplateType = SyvoRo.MapControl.MapTemeplateType;
using BindingMarkEnum = SyvoRo.MapControl.MapBindingType;

namespace SyvoRo.MapControl
{
    /// <summary>
    /// Holds no state of its own; each public call builds its own MemoryStream, so exports never
    /// share an output buffer.
    /// </summary>
    public class ExportMapTemeplate
    {
        /// <summary>
        /// Writes the NormalMapTemplateType tag and exports the whole canvas. When the canvas gives
        /// no data, a failure message is shown and false is returned before any chain starts.
        /// </summary>
        public bool SaveAreaMapTemplateFile(MapCanvas mapControl, string filePath,UiServerTcpCommunication com)
        {
            MemoryStream memory = new MemoryStream();
            byte[] b = BitConverter.GetBytes((int)MapTemplateType.NormalMapTemplateType);
            memory.Write(b, 0, b.Length);
            List<byte[]> saveDatas = mapControl.SaveData();
            if (saveDatas.Count == 0 || saveDatas == null)
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("SaveAreaMapTemplateFile.SaveFail"), null);
                return false;
            }
            // This returns the chain's start result. The file is created only in the completion
            // callback, which may run after this method returns, so a file write failure is
            // reported there by a message box rather than by this result.
            return writeMapTemeplateData(saveDatas,com,memory,streamresault=> 
                    {
                      if (streamresault != null)
                          {
                            try
                            { 
                              // memory is the same stream the chain filled, and WriteTo copies its
                              // full contents whatever its Position, so the file gets the header
                              // and every pair.
                              FileStream fileStream = File.Create(filePath);
                              memory.WriteTo(fileStream);
                              fileStream.Close();
                            }
                            catch (Exception ex)
                            { 
                              UiMessageBox.ShowDialog(ex.Message);
                            }
                          }
                    }
                );
        }
        /// <summary>
        /// Writes the pair count and then drives the chain over saveDatas two entries at a time.
        /// With null or empty input the completion action gets null and false is returned.
        /// Otherwise true is returned once the first mark is started, which may be before any pair
        /// is written.
        /// </summary>
        private bool writeMapTemeplateData(List<byte[]> saveDatas, UiServerTcpCommunication com, MemoryStream memory,Action<MemoryStream> actionstream)
        {
            if (saveDatas == null || saveDatas.Count == 0)
            {
                if (actionstream != null)
                    actionstream(null);
                return false;
            }
            // Integer division: six entries give a count of 3, written as a 4-byte int, and each
            // pair then adds its mark and its length-prefixed block.
            int count = saveDatas.Count / 2;
            byte[] temBytes = BitConverter.GetBytes(count);
            memory.Write(temBytes, 0, temBytes.Length);
            int i = 0;
            // Set to null first so the lambda can refer to itself. It is passed as writeEnd to
            // each mark writer and is the only code that advances i.
            Action savemapitembindingmark = null;
            savemapitembindingmark = () =>
            {
                #region MapItem

                //写数据长度
                i++;
                // i enters each call on the even index of the mark entry just handled, so the
                // first increment lands on that pair's payload. Example: a 5-byte entry at index 1
                // writes a 4-byte length of 5, then the 5 bytes.
                if (i % 2 == 1)
                {
                    byte[] tem = BitConverter.GetBytes(saveDatas[i].Length);
                    tem = tem.Concat(saveDatas[i]).ToArray();
                    memory.Write(tem, 0, tem.Length);
                }
                //读接下来的数据
                i++;
                // The second increment moves to the next mark entry, and reaching Count means
                // every pair is written; with four entries, i reaches 4 after the second pair.
                if (i >= saveDatas.Count)
                {
                    try
                    {
                        // Exceptions thrown by the completion action are caught and dropped here,
                        // so they never reach the mark writer that called writeEnd.
                        if (actionstream != null)
                            actionstream(memory);
                    }
                    catch
                    {
                    }
                    return;
                }
                // Continues the recursion through callbacks. When a mark writer calls writeEnd
                // synchronously, each pair adds nested frames until the chain ends or waits on a
                // server reply.
                saveTemeplateItemBindingMark(memory, saveDatas[i],com, savemapitembindingmark);
                #endregion
            };
            // Starts the chain with the mark for entry 0, while i is still 0.
            saveTemeplateItemBindingMark(memory, saveDatas[i],com, savemapitembindingmark);
            return true;
        }
        //保存设备图元模板
        public bool SaveDeviceMapTemplateFile(MapCanvas mapControl, string filePath,UiServerTcpCommunication com,int classId,int subClassId)
        {
            // The header is the DeviceMapTemplateType tag, classId and subClassId, three 4-byte
            // ints ahead of the pair count. The method returns true even when the canvas has no
            // data; in that case the completion action gets null and no file is created.
            MemoryStream memory = new MemoryStream();
            byte[] b = BitConverter.GetBytes((int)MapTemplateType.DeviceMapTemplateType);
            memory.Write(b, 0, b.Length);
            //deviceclass
            b = BitConverter.GetBytes(classId);
            memory.Write(b, 0, b.Length);
            //subclass
            b = BitConverter.GetBytes(subClassId);
            memory.Write(b, 0, b.Length);

            List<byte[]> saveDatas = mapControl.SaveData();

            writeMapTemeplateData(saveDatas, com, memory,
                resaultstream =>
                    {
                        if (resaultstream != null)
                        {
                            try
                            {
                                FileStream fileStream = File.Create(filePath);
                                memory.WriteTo(fileStream);
                                fileStream.Close();
                            }
                            catch (Exception ex)
                            {
                                UiMessageBox.ShowDialog(ex.Message);
                            }
                        }
                    });
            return true;
        }


        //保存设备图元模板
        public void SaveDeviceMapTemplateStream(MapCanvas mapControl,  UiServerTcpCommunication com, int classId, int subClassId,Action<MemoryStream> actionend)
        {
            // Uses the same header as the device file export, but hands the finished stream to
            // actionend instead of writing it to disk, or hands it null when the canvas has no
            // data. The stream is not rewound, so its Position is at the end when actionend
            // receives it.
            MemoryStream memory = new MemoryStream();
            byte[] b = BitConverter.GetBytes((int)MapTemplateType.DeviceMapTemplateType);
            memory.Write(b, 0, b.Length);
            //deviceclass
            b = BitConverter.GetBytes(classId);
            memory.Write(b, 0, b.Length);
            //subclass
            b = BitConverter.GetBytes(subClassId);
            memory.Write(b, 0, b.Length);

            List<byte[]> saveDatas = mapControl.SaveData();

            writeMapTemeplateData(saveDatas, com, memory, actionend);
        }

        //保存选择图元模板
        public bool SaveSelectMapitemTemplateFile(MapCanvas mapControl, string filePath, UiServerTcpCommunication com)
        {
            // Exports only the selected items, taken from SaveSelectData, under the
            // SelectMapTemplateType tag. Returns true whether or not anything was selected.
            MemoryStream memory = new MemoryStream();
            byte[] b = BitConverter.GetBytes((int)MapTemplateType.SelectMapTemplateType);
            memory.Write(b, 0, b.Length);

            List<byte[]> saveDatas = mapControl.SaveSelectData();

            writeMapTemeplateData(saveDatas, com, memory,
                resaultstream =>
                {
                    if (resaultstream != null)
                    {
                        try
                        {
                            FileStream fileStream = File.Create(filePath);
                            memory.WriteTo(fileStream);
                            fileStream.Close();
                        }
                        catch (Exception ex)
                        {
                            UiMessageBox.ShowDialog(ex.Message);
                        }
                    }
                });
            return true;
        }
        //保存图元组模板
        public bool SaveMapGroupTemplateFile(MapCanvas mapControl, string filePath, UiServerTcpCommunication com)
        {
            MemoryStream memory = new MemoryStream();
            // Item groups are written under the same SelectMapTemplateType tag as the selection
            // export, so the header alone does not tell these two files apart.
            byte[] b = BitConverter.GetBytes((int)MapTemplateType.SelectMapTemplateType);//map group template type
            memory.Write(b, 0, b.Length);

            List<byte[]> saveDatas = mapControl.SaveMapItemGroupData();

            writeMapTemeplateData(saveDatas, com, memory,
                resaultstream =>
                {
                    if (resaultstream != null)
                    {
                        try
                        {
                            FileStream fileStream = File.Create(filePath);
                            memory.WriteTo(fileStream);
                            fileStream.Close();
                        }
                        catch (Exception ex)
                        {
                            UiMessageBox.ShowDialog(ex.Message);
                        }
                    }
                });
            return true;
        }

        //保存绑定标识
        private void saveTemeplateItemBindingMark(MemoryStream memStream, byte[] graBytes, UiServerTcpCommunication com,Action writeEnd)
        {
            // Chooses the mark from the parsed GraphicItem. The tests run in this order, so an
            // item whose child is a device point gets a device-point mark even when it also has an
            // AttributeID. Each writer must call writeEnd exactly once to keep the chain going.
            GraphicItem graItem = new GraphicItem(graBytes);
            //根据选中的组件确定绑定标识(写入当前组态工程中的标识)
            //绑定设备点
            if (UiNameObject.IsDerivedFrom((UiClassID)graItem.ChildClassID, UiClassID.DevicePoint))
            {
                writeDevicePoint(memStream, com,writeEnd,graItem);
            }
            else if (UiNameObject.IsDerivedFrom((UiClassID)graItem.ChildClassID, UiClassID.Device) 
                && UiNameObject.IsDerivedFrom((UiClassID)graItem.AttributeClassID, UiClassID.UiDeviceAlarmTemplateNode)) //绑定报警扩展属性
            {
                //写入绑定ID
                writeAlarm(memStream, com, writeEnd, graItem);
            }
            else if (graItem.AttributeID != 0 && graItem.IsAvailable)//绑定图元属性
            {
                writeProperty(memStream, com,writeEnd, graItem);
            }
            else//绑定对象
            {
                // Any other item gets a bare AnyNameObject tag with no further fields.
                writeGenelObject(memStream, com,writeEnd, graItem);
            }
        }
        /// <summary>
        /// Writes a 12-byte mark: the DevicePoint tag, the point's class id and its index. Without
        /// a connection it writes -1 for both values and continues at once; otherwise it asks the
        /// server for the point and continues in the reply callback.
        /// </summary>
        private void writeDevicePoint(MemoryStream memStream, UiServerTcpCommunication com, Action writeEnd, GraphicItem graItem)
        {
            if (com == null)
            {
                byte[] tem = BitConverter.GetBytes((int)(BindingMarkEnum.DevicePoint));
                memStream.Write(tem, 0, tem.Length);
                tem = BitConverter.GetBytes(-1);
                memStream.Write(tem, 0, tem.Length);
                tem = BitConverter.GetBytes(-1);
                memStream.Write(tem, 0, tem.Length);
                writeEnd();
                return;
            }
            //通过ID去获取设备
            UiMessageBag msgbag = new UiMessageBag(MsgCommand.FRAW_GET_NAMEOBJECT_BYID, com.TopLevelServerNO, MsgProperty.Normal, false);

            // The request carries the save mode and a one-element identity list built from the
            // item's ChildClassID and ChildID.
            msgbag.MessageData.Add(UiObjectSaveMode.Entirely);
            msgbag.MessageData.Add(new List<UiObjectIdentity>() { new UiObjectIdentity((UiClassID)graItem.ChildClassID, graItem.ChildID) });
            //发送消息给服务器
            com.SendMessageBag(msgbag, (subcom, msgResponse, msgrequest) =>
            {
                // A failed or malformed reply writes a device-point mark with -1 for both class and
                // index, and writeEnd is still called so the chain goes on.
                bool markWritten = false;
                if (ResultCodeEnumJudgeHelper.IsSucceeded(msgResponse.Head.ErrorCode) && msgResponse.MessageData.Count >= 2)
                {
                    // The reply's objects are read from MessageData[1]. Only the first object is
                    // used, and it must be a UiDevicePoint to give a real class and index.
                    var nameobjList = msgResponse.MessageData[1] as List<UiNameObject>;
                    if (nameobjList != null && nameobjList.Count > 0)
                    {
                        var devPoint = nameobjList[0] as UiDevicePoint;
                        if (devPoint != null)
                        {
                            byte[] tem = BitConverter.GetBytes((int)(BindingMarkEnum.DevicePoint)); // 标识
                            memStream.Write(tem, 0, tem.Length);
                            tem = BitConverter.GetBytes((int)(devPoint).ObjectClassId);
                            memStream.Write(tem, 0, tem.Length);
                            tem = BitConverter.GetBytes(devPoint.Index);
                            memStream.Write(tem, 0, tem.Length);
                            markWritten = true;
                        }
                    }
                }
                if (!markWritten)
                {
                    byte[] tem = BitConverter.GetBytes((int)(BindingMarkEnum.DevicePoint));
                    memStream.Write(tem, 0, tem.Length);
                    tem = BitConverter.GetBytes(-1);
                    memStream.Write(tem, 0, tem.Length);
                    tem = BitConverter.GetBytes(-1);
                    memStream.Write(tem, 0, tem.Length);
                }

                //此处用来循环，不写会假死
                //go to next
                writeEnd();
            });
        }

        /// <summary>
        /// Writes an 8-byte mark: the DeviceAlarm tag and the item's AttributeID. There is no
        /// server lookup, so writeEnd runs synchronously.
        /// </summary>
        private void writeAlarm(MemoryStream memStream, UiServerTcpCommunication com, Action writeEnd, GraphicItem graItem)
        {
            byte[] tem = BitConverter.GetBytes((int)(BindingMarkEnum.DeviceAlarm));
            memStream.Write(tem, 0, tem.Length);
            tem = BitConverter.GetBytes(graItem.AttributeID);
            memStream.Write(tem, 0, tem.Length);
            
            writeEnd();
        }
        /// <summary>
        /// Uses the same 8-byte layout as the alarm mark, under the MapItemProperty tag.
        /// </summary>
        private void writeProperty(MemoryStream memStream, UiServerTcpCommunication com, Action writeEnd, GraphicItem graItem)
        {
            byte[] tem = BitConverter.GetBytes((int)(BindingMarkEnum.MapItemProperty));
            memStream.Write(tem, 0, tem.Length);
            tem = BitConverter.GetBytes(graItem.AttributeID);
            memStream.Write(tem, 0, tem.Length);

            writeEnd();
        }
        /// <summary>
        /// Writes only the 4-byte tag. Marks carry no length prefix, so a reader must know each
        /// tag's field count to find the next block: DevicePoint has 2, DeviceAlarm and
        /// MapItemProperty have 1, AnyNameObject has 0.
        /// </summary>
        private void writeGenelObject(MemoryStream memStream, UiServerTcpCommunication com, Action writeEnd, GraphicItem graItem)
        {
            byte[] b = BitConverter.GetBytes((int)(BindingMarkEnum.AnyNameObject));
            memStream.Write(b, 0, b.Length);
            writeEnd();
        }
    }
}
