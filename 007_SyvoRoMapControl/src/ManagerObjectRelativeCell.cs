/*
 * Builds a map item for an entity by replaying a stored default cell definition onto a map canvas.
 * GetMapItem works out the entity's child and attribute identity from its class id and tree node.
 * It then finds the serialized cell stream registered for that class, skips the stream header and
 * loads each recorded item through the canvas. The first record becomes the returned item, the
 * second is loaded under the entity's identity and bound to a property chosen by class, and later
 * records are loaded unchanged. A missing stream or a read failure shows a localized message box
 * and yields null.
 */
namespace SyvoRo.MapControl
{
    using System;
    using WelneTro.UiObject;
    using WelneTro.Tree;
    using WelneTro.MessageCommonStruct;
    using WelneTro.MapCtrl;
    using VCom.Windows;
    using System.Text;

    /// <summary>
    /// 实体元件获取管理
    /// </summary>
    public class ManagerObjectRelativeCell
    {
        /// <summary>
        /// Shared instance, created lazily by GetSingleObject and reused afterwards.
        /// </summary>
        private static ManagerObjectRelativeCell s_ManagerObjectRelativeCell = null;

        /// <summary>
        /// 实体默认元件管理初始化（构造函数）
        /// </summary>
        private ManagerObjectRelativeCell()
        {
        }

        /// <summary>
        /// 获取单件对象
        /// </summary>
        /// <returns></returns>
        public static ManagerObjectRelativeCell GetSingleObject()
        {
            // The first call creates the instance, and every later call returns that same object,
            // since nothing in this class resets the field.
            if (s_ManagerObjectRelativeCell == null)
            {
                s_ManagerObjectRelativeCell = new ManagerObjectRelativeCell();
            }

            return s_ManagerObjectRelativeCell;
        }

        /// <summary>
        /// 根据实体ID信息获取其对应的元件
        /// </summary>
        /// <param name="objidentity">实体ID</param>
        public MapItem GetMapItem(UiObjectIdentity objidentity, UiTreeNode treenode, MapCtrlEx mMapCtrl)
        {
            UiObjectIdentity objid = objidentity;
            GraphicItem gitem = new GraphicItem();
            // There are three identity cases. Special-data classes take the child identity from
            // the tree node and the attribute identity from the entity. Curve-device classes use
            // the entity itself as the child and set no attribute. All other classes follow the
            // first pattern but first check for a tree node.
            if (UiNameObject.IsDerivedFrom(objid.ClassId, UiClassID.Uid34BaseNewAbmSpecialData) == true)
            {
                gitem.ChildClassID = (int)treenode.DataNode.ObjectInfo.ObjectClassId;
                gitem.ChildID = treenode.DataNode.ObjectInfo.Id;
                gitem.AttributeClassID = (int)(objid.ClassId);
                gitem.AttributeID = objid.Id;
            }
            else if (UiNameObject.IsDerivedFrom(objidentity.ClassId, UiClassID.Uid12BaseTypCurveDevice) == true)
            {
                gitem.ChildClassID = (int)(objid.ClassId);
                gitem.ChildID = objid.Id;
            }
            else
            {
                UiTreeNode datanote = treenode;
                // Without a tree node the child identity cannot be formed, so this case returns
                // null before any stream lookup and shows no message.
                if (datanote == null)
                {
                    return null;
                }

                gitem.ChildClassID = (int)(datanote.DataNode.ObjectInfo.ObjectClassId);
                gitem.ChildID = datanote.DataNode.ObjectInfo.Id;
                gitem.AttributeClassID = (int)(objid.ClassId);
                gitem.AttributeID = objid.Id;
            }

            // The default cell stream is looked up by the entity's class id, so every entity of
            // one class shares the same template.
            byte[] pStream = ManageCellConfig.FindCellStream((int)objid.ClassId);
            if (pStream != null)
            {
                try
                {
                    // gt repeats the identity rules above. Its bytes later replace the stored
                    // header of the second record, which ties that record to this entity.
                    GraphicItem gt = new GraphicItem();
                    if (UiNameObject.IsDerivedFrom(objidentity.ClassId, UiClassID.Uid34BaseNewAbmSpecialData) == true)
                    {
                        gt.ChildClassID = (int)treenode.DataNode.ObjectInfo.ObjectClassId;
                        gt.ChildID =  treenode.DataNode.ObjectInfo.Id;
                        gt.AttributeClassID = (int)(objid.ClassId);
                        gt.AttributeID = objid.Id;
                    }
                    else if( UiNameObject.IsDerivedFrom( objidentity.ClassId, UiClassID.Uid12BaseTypCurveDevice ) == true )
                    {
                        gt.ChildClassID = ( int ) ( objid.ClassId );
                        gt.ChildID = objid.Id;
                    }
                    else
                    {
                        UiTreeNode datanote = treenode;
                        if( datanote == null )
                        {
                            return null;
                        }

                        gt.ChildClassID = ( int ) ( datanote.DataNode.ObjectInfo.ObjectClassId );
                        gt.ChildID = datanote.DataNode.ObjectInfo.Id;
                        gt.AttributeClassID = ( int ) ( objid.ClassId );
                        gt.AttributeID = objid.Id;
                    }

                    int pDataLength = pStream.Length;
                    // The length field of gt is set to the whole stream length, not to the body
                    // length of any single record.
                    gt.DateLength = pDataLength;
                    int pIndex = 0;
                    // The stream starts with an 8-byte version value and a 4-byte record count.
                    long SaveVersion = BitConverter.ToInt64(pStream, pIndex);
                    pIndex += sizeof(Int64);
                    int pDateCount = BitConverter.ToInt32(pStream, pIndex);
                    pIndex += sizeof(Int32);

                    // A 64-bit length follows. The index skips a block of that many bytes and then
                    // the 8 bytes of the length field itself, landing on the first record. With a
                    // block length of 16, for example, the first record starts at 12 + 16 + 8 =
                    // 36.
                    long pLongCount = BitConverter.ToInt64(pStream, pIndex);
                    pIndex += (int)pLongCount;

                    pIndex += sizeof(Int64);

                    MapItem pMapitem = null;
                    // The count is halved by integer division, so a count of 5 reads two records,
                    // and a count of 0 or 1 reads none and reaches the final null return without a
                    // message.
                    for (int i = 0; i < pDateCount / 2; i++)
                    {
                        // Each record is a fixed 20-byte header followed by a body whose length
                        // comes from that header's DateLength. A record overrunning the stream
                        // makes Array.Copy throw, and the catch below reports it as a read error.
                        byte[] pBaseData = new byte[20];
                        Array.Copy(pStream, pIndex, pBaseData, 0, pBaseData.Length);
                        pIndex += 20;

                        GraphicItem gDrawItem = new GraphicItem(pBaseData);
                        byte[] pItemdate = new byte[gDrawItem.DateLength];
                        Array.Copy(pStream, pIndex, pItemdate, 0, pItemdate.Length);
                        pIndex += pItemdate.Length;

                        // Only the first record's item is returned. It is loaded with its stored
                        // header and marked editable and changed, with index 0.
                        if (i == 0)
                        {
                            pMapitem = mMapCtrl.UiMapCanvas.LoadData(pBaseData, pItemdate);
                            if (pMapitem != null)
                            {
                                pMapitem.IsCanEdit = true;
                                pMapitem.IsChange = true;
                                pMapitem.IndexID = 0;
                            }

                            // A customizable base cell is bound through gt's string key to the
                            // DeviceData name, whatever the entity's class.
                            if (pMapitem is MapCustomizeBaseCell)
                            {
                                ((MapCustomizeBaseCell)pMapitem).SetBingding(gt.GetStringKey(), "DeviceData");
                            }
                        }
                        else if (i == 1)
                        {
                            // The second record's body is loaded with gt's header instead of the
                            // stored one, so the new item carries this entity's child and
                            // attribute identity.
                            MapItem papPmapitem = mMapCtrl.UiMapCanvas.LoadData(gt.GetBytes(), pItemdate);
                            if (papPmapitem != null)
                            {
                                papPmapitem.IsCanEdit = true;
                                papPmapitem.IndexID = 0;
                            }

                            // Customizable cells and curve views get their bound property from the
                            // entity class: AlarmClass for special data, DeviceData for curve
                            // devices, and PropertyValue otherwise.
                            if (papPmapitem is MapCustomizeCell)
                            {
                                if (UiNameObject.IsDerivedFrom(objidentity.ClassId, UiClassID.Uid34BaseNewAbmSpecialData))
                                {
                                    ((MapCustomizeCell)(papPmapitem)).SetBingdingPropertyName("AlarmClass");
                                }
                                else if (UiNameObject.IsDerivedFrom(objidentity.ClassId, UiClassID.Uid12BaseTypCurveDevice))
                                {
                                    ((MapCustomizeCell)(papPmapitem)).SetBingdingPropertyName("DeviceData");
                                }
                                else
                                {
                                    ((MapCustomizeCell)(papPmapitem)).SetBingdingPropertyName("PropertyValue");
                                }
                            }
                            else if (papPmapitem is MapCurveView)
                            {
                                if (UiNameObject.IsDerivedFrom(objidentity.ClassId, UiClassID.Uid34BaseNewAbmSpecialData))
                                {
                                    ((MapCurveView)(papPmapitem)).PropertyNames = "AlarmClass";
                                }
                                else if (UiNameObject.IsDerivedFrom(objidentity.ClassId, UiClassID.Uid12BaseTypCurveDevice))
                                {
                                    ((MapCurveView)(papPmapitem)).PropertyNames = "DeviceData";
                                }
                                else
                                {
                                    ((MapCurveView)(papPmapitem)).PropertyNames = "PropertyValue";
                                }
                            }
                        }
                        else
                        {
                            // Remaining records are added to the canvas with their stored headers,
                            // and the items they produce are not kept here.
                            mMapCtrl.UiMapCanvas.LoadData(pBaseData, pItemdate);
                        }
                    }

                    // If the first record produced no item, later records may still have been
                    // added to the canvas, yet the method returns null.
                    if (pMapitem != null)
                    {
                        return pMapitem;
                    }
                }
                catch
                {
                    // Any exception during parsing or loading is reported through a localized
                    // error dialog, after which the method returns null.
                    UiMessageBox.ShowDialog(WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("EditeMapControl.ReadElementError", mMapCtrl), null);
                }
            }
            else
            {
                // A class with no registered default cell gets a separate localized message before
                // null is returned.
                UiMessageBox.ShowDialog(WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("EditeMapControl.NotHaveDefaultCell", mMapCtrl), null);
            }

            return null;
        }
    }
}
