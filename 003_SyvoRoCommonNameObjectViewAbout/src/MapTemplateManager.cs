/*
 * Reads the list of map templates from an XML file under the application's Config/MapTemplate
 * folder and applies a chosen template to a map node through the server. MapTemplateManager is a
 * lazily created single instance reached through Single. ImportMapTemplate can first replace the
 * node's background image: it fetches the node's name object, swaps photo slot 0, saves the
 * object, and calls SetMapTemplate only after a successful save. SetMapTemplate deletes the node's
 * existing bound cell records and then loads the template file into the map control. Every server
 * step is asynchronous and continues in the callback of the previous one, so completion is
 * signalled only through the optional action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml.Linq;
using System.Windows;
using SyvoRo.MapControl;
using WelneTro;
using WelneTro.UiObject;

using VCom.Windows.Common;
using WelneTro.Tree;
using WelneTro.UiMessage;
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessageCommonStruct;

namespace SyvoRo.Common.NameObjectViewAbout
{
    public class MapTemplateManager
    {
        #region 属性字段
        static MapTemplateManager s_Manager = null;
        #endregion

        #region
        /// <summary>
        /// Created on first access; every later access returns the same instance.
        /// </summary>
        public static MapTemplateManager Single
        {
            get
            {
                if (s_Manager == null)
                {
                    s_Manager = new MapTemplateManager();
                }
                return s_Manager;
            }
        }
        #endregion
        /// <summary>
        /// Private, so Single is the only way to obtain an instance.
        /// </summary>
        private MapTemplateManager()
        {
        }
        /// <summary>
        /// 获取应用模板配置信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public List<MapTemplateConfigInfo> GetMapTemplateConfig(int model)
        {
            List<MapTemplateConfigInfo> mapTemplateConfigInfoList = new List<MapTemplateConfigInfo>();
            // Fixed location relative to the application base directory; when the file is absent
            // an empty list is returned.
            string mapTemplateConfigFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "MapTemplate","MapTemplateConfig.xml");
            if (File.Exists(mapTemplateConfigFile))
            {
                try
                {
                    XElement topElement = XElement.Load(mapTemplateConfigFile);
                    if (topElement != null)
                    {
                        int tempModel = 0;
                        foreach (XElement xelTemplate in topElement.Elements(XName.Get("Template")))
                        {
                            // A missing or non-numeric Model attribute counts as 0, which makes
                            // the template apply to every model. For example, with model 3,
                            // entries with Model 0 or 3 are kept and Model 5 is skipped.
                            tempModel = 0;
                            if (xelTemplate.Attribute(XName.Get("Model")) != null
                                && !int.TryParse(xelTemplate.Attribute(XName.Get("Model")).Value, out tempModel))
                            {
                                tempModel = 0;
                            }
                            if (tempModel == 0 || tempModel == model)
                            {
                                MapTemplateConfigInfo mapTemplateConfigInfo = new MapTemplateConfigInfo();
                                if (xelTemplate.Attribute(XName.Get("Name")) != null)
                                {
                                    mapTemplateConfigInfo.Name = xelTemplate.Attribute(XName.Get("Name")).Value;
                                }
                                if (xelTemplate.Attribute(XName.Get("MapImage")) != null)
                                {
                                    // Attribute values are file names relative to the same folder;
                                    // a missing attribute leaves the empty-string default of
                                    // MapTemplateConfigInfo.
                                    mapTemplateConfigInfo.MapImageFile = Path.Combine(
                                        AppDomain.CurrentDomain.BaseDirectory, "Config", "MapTemplate", xelTemplate.Attribute(XName.Get("MapImage")).Value);
                                }
                                if (xelTemplate.Attribute(XName.Get("MapTemplate")) != null)
                                {
                                    mapTemplateConfigInfo.MapTemplateFile = Path.Combine(
                                        AppDomain.CurrentDomain.BaseDirectory, "Config", "MapTemplate", xelTemplate.Attribute(XName.Get("MapTemplate")).Value);
                                }
                                mapTemplateConfigInfoList.Add(mapTemplateConfigInfo);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // On a load or parse error, the entries collected before the error are still
                    // returned.
                    TestHelper.OutputMsg("GetMapTemplateConfig出错，原因：" + ex.Message, true);
                }
            }
            return mapTemplateConfigInfoList;
        }
        /// <summary>
        /// 导入应用模板
        /// </summary>
        /// <param name="mapControl"></param>
        /// <param name="node"></param>
        /// <param name="mapTemplate"></param>
        /// <param name="isSetMapBackground"></param>
        public void ImportMapTemplate(ShowMapControl mapControl, UiTreeDataNode node, MapTemplateConfigInfo mapTemplate, bool isSetMapBackground = true, Action<bool> action = null)
        {
            // A null argument, or a node without a main communicator, ends the call without
            // invoking action.
            if (mapControl != null && node != null && mapTemplate != null)
            {
                UiServerTcpCommunication communication = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(node);
                if (communication != null)
                {
                    if (isSetMapBackground)
                    {
                        // If a background change is requested but the image file is missing,
                        // nothing is imported and action is never called.
                        if (File.Exists(mapTemplate.MapImageFile))
                        {
                            //设定背景
                            GetNameObject(node.ObjectInfo.Id, node.ObjectInfo.ObjectClassId, communication, (UiNameObject obj) =>
                             {
                                 if (obj != null)
                                 {
                                     //清除背景
                                     obj.ClearPhotoImage(0);
                                     byte[] imageBytesData = VCom.Windows.Common.DeviceDataParse.GetImageBytes(mapTemplate.MapImageFile);
                                     obj.SetPhotoImage(0, DateTime.Now, imageBytesData);

                                     SetNameObject(communication, obj, (result) =>
                                     {
                                         // A failed save stops the import, and action is not
                                         // called.
                                         if (result)
                                         {
                                             SetMapTemplate(mapControl, node, mapTemplate,communication,action);
                                         }
                                     });
                                 }
                             });
                        }
                    }
                    else
                    {
                        // Without a background change, the template is applied straight away.
                        SetMapTemplate(mapControl,node,mapTemplate,communication,action);                                                
                    }
                }
            }
        }

        private void SetMapTemplate(ShowMapControl mapControl,UiTreeDataNode node,MapTemplateConfigInfo mapTemplate,
            UiServerTcpCommunication communication, Action<bool> action)
        {
            // When the template file is unset or missing, no data is deleted and action still
            // receives true.
            if (!string.IsNullOrEmpty(mapTemplate.MapTemplateFile) && File.Exists(mapTemplate.MapTemplateFile))
            {
                //删除原始数据
                DeleteOldCellData(node.ObjectInfo.ObjectClassId, node.ObjectInfo.Id, communication, () =>
                {
                    ImportMapTemeplate importMapTemplate = new ImportMapTemeplate();
                    importMapTemplate.LoadMapTemeplateData(
                            mapTemplate.MapTemplateFile, new UiObjectIdentity(node.ObjectInfo.ObjectClassId, node.ObjectInfo.Id), mapControl, communication);
                    // Runs after LoadMapTemeplateData returns; the result passed here is always
                    // true.
                    if (action != null)
                    {
                        action(true);
                    }
                });
                // Returning here keeps action from being called a second time below.
                return;
            }
            if (action != null)
            {
                action(true);
            }
        }        

        /// <summary>
        /// 循环编辑小区数据
        /// </summary>
        /// <param name="editData"></param>
        /// <param name="node"></param>
        private void loopEditCellData(List<List<byte[]>> editData, UiTreeDataNode node, Action<bool> action)
        {
            if (node != null)
            {
                if (editData.Count > 0)
                {
                    List<byte[]> subEditData = editData[0];
                    UiMessageBag editMsg = new UiMessageBag(WelneTro.MessageCode.ID_MSG_EDIT_ADD_BD_PROPERTY_BAG, node.TopLevelServerNO);
                    editMsg.MessageData.Add(node.ObjectInfo.ObjectClassId);
                    editMsg.MessageData.Add(node.ObjectInfo.Id);
                    // Each byte array of the batch follows the class id and object id as its own
                    // message item.
                    editMsg.MessageData.AddRange(subEditData);
                    UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(node.ServerNode)
                        .SendMessageBag(editMsg, (communication, responseMsg, requestMsg) =>
                        {
                            editData.Remove(subEditData);
                            loopEditCellData(editData, node,action);
                        });
                }
                else
                {
                    if (action != null)
                    {
                        action(true);
                    }
                }
            }
        }
        /// <summary>
        /// 删除小区原有数据
        /// </summary>
        /// <param name="classId"></param>
        /// <param name="nId"></param>
        /// <param name="communication"></param>
        private void DeleteOldCellData(UiClassID classId, int nId, UiServerTcpCommunication communication, Action action)
        {
            UiMessageBag msgBg = new UiMessageBag(WelneTro.MessageCode.ID_MSG_EDIT_GET_BD_PROPERTY_BAG, communication.TopLevelServerNO);
            msgBg.MessageData.Add((int)classId);
            msgBg.MessageData.Add(nId);
            communication.SendMessageBag(msgBg, (comm, rndMsg, sndMsg) =>
            {
                if (rndMsg != null && ResultCodeEnumJudgeHelper.IsSucceeded(rndMsg.Head.ErrorCode))
                {
                    // The property list is read from the third item of the reply.
                    List<MapSimpleData> mapPropertyList = rndMsg.MessageData[2] as List<MapSimpleData>;
                    if (mapPropertyList != null && mapPropertyList.Count > 0)
                    {
                        List<UiMessageBag> deleteCellDataMsgList = new List<UiMessageBag>();
                        foreach (var item in mapPropertyList)
                        {
                            if (item.MapBindingCellData != null)
                            {
                                UiMessageBag deleteCellDataMsg = new UiMessageBag(WelneTro.MessageCode.ID_MSG_EDIT_DELETE_BD_PROPERTY_BAG, communication.TopLevelServerNO);
                                deleteCellDataMsg.MessageData.Add((int)classId);
                                deleteCellDataMsg.MessageData.Add(nId);
                                List<byte> contentList = new List<byte>();
                                contentList.AddRange(item.MapBindingCellData);
                                // The delete payload is the binding bytes followed by IndexID
                                // converted with BitConverter, which uses the platform's byte
                                // order.
                                contentList.AddRange(System.BitConverter.GetBytes(item.IndexID));
                                deleteCellDataMsg.MessageData.Add(contentList.ToArray());
                                deleteCellDataMsgList.Add(deleteCellDataMsg);
                            }
                        }
                        if (deleteCellDataMsgList.Count > 0)
                        {
                            // The per-message callback does nothing; action is passed as the
                            // completion step of the whole sequence.
                            communication.SendMessageBagInSequence(deleteCellDataMsgList, (tempComm, tempRndMsg, tempSndMsg) =>
                            {
                            }, false, new Action(() =>
                            {
                                if (action != null)
                                {
                                    action();
                                }
                            }));                            
                            // Returning here keeps the fallback below from calling action as well.
                            return;
                        }
                    }
                }
                if (action != null)
                {
                    action();
                }
            });
        }

        /// <summary>
        /// 获取图元信息
        /// </summary>
        /// <param name="nId"></param>
        /// <param name="nClassID"></param>
        /// <param name="communication"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        private void GetNameObject(int nId, UiClassID nClassID, UiServerTcpCommunication communication, Action<UiNameObject> action)
        {
            UiMessageBag msgBag = new UiMessageBag(WelneTro.MessageCode.ID_MSG_NAMEOBJECT_GET_BAG, communication.TopLevelServerNO);
            msgBag.MessageData.Add(UiObjectSaveMode.SAVE_MODE_ALL);

            List<UiObjectIdentity> identityList = new List<UiObjectIdentity>();
            identityList.Add(new UiObjectIdentity(nClassID, nId));

            msgBag.MessageData.Add(identityList);
            communication.SendMessageBag(msgBag, (comm, rndMsg, sndMsg) =>
            {
                UiNameObject newObj = null;
                if (ResultCodeEnumJudgeHelper.IsSucceeded(rndMsg.Head.ErrorCode))
                {
                    // Objects are read from the second item of the reply.
                    List<UiNameObject> returnObjList = rndMsg.MessageData[1] as List<UiNameObject>;
                    if (returnObjList != null && returnObjList.Count > 0)
                    {
                        newObj = returnObjList[0];
                    }
                }
                if (action != null)
                {
                    action(newObj);
                }
            });
        }
        /// <summary>
        /// 设置图元
        /// </summary>
        /// <param name="communication"></param>
        /// <param name="obj"></param>
        private void SetNameObject(UiServerTcpCommunication communication, UiNameObject obj, Action<bool> action)
        {
            UiMessageBag nNameMsgBag = new UiMessageBag(WelneTro.MessageCode.ID_MSG_NAMEOBJECT_EDIT_BAG, communication.TopLevelServerNO);
            nNameMsgBag.MessageData.Add(new List<UiNameObject> { obj });
            communication.SendMessageBag(nNameMsgBag, (comm, rndMsgBag, rstMsgBag) =>
            {
                if (action != null)
                {
                    if (ResultCodeEnumJudgeHelper.IsSucceeded(rndMsgBag.Head.ErrorCode))
                    {
                        action(true);
                    }
                    else
                    {
                        action(false);
                    }
                }
            });
        }
    }

    /// <summary>
    /// 应用模板配置信息类
    /// </summary>
    public class MapTemplateConfigInfo
    {
        #region 属性字段
        /// <summary>
        /// These stay empty when the XML lacks the matching attribute; after GetMapTemplateConfig,
        /// the two file fields hold full paths under Config/MapTemplate.
        /// </summary>
        string m_Name = "";
        string m_MapImageFile = "";
        string m_MapTemplateFile = "";
        #endregion


        #region 属性
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public string MapImageFile
        {
            get { return m_MapImageFile; }
            set { m_MapImageFile = value; }
        }

        public string MapTemplateFile
        {
            get { return m_MapTemplateFile; }
            set { m_MapTemplateFile = value; }
        }
        #endregion
    }
}
