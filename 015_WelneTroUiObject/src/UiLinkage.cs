/*
 * Reads and writes a native linkage: its template id directly at a byte offset, and its condition
 * parameters and action packages as named blobs. Every change rebuilds the whole blob by reading
 * the current contents into a list, changing the list and writing it all back. An insert therefore
 * appends after the existing entries, and a delete-all writes an empty collection. Action packages
 * are stored nested: the package count, then for each package an item count, then for each item
 * its execute flag, device id, a slot count and each slot's parameter list.
 * GetActPackageCollection and WriteActPackages must keep that order in step.
 */
namespace WelneTro.UiObject
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// Wraps a native linkage: when its condition parameters hold (source device, point,
    /// comparison, value), it runs its action packages.
    /// </summary>
    public class UiLinkage : UiAccessObject
    {
        /// <summary>
        /// Raw byte pointer to the native object, filled by SetObject, from which LinkageTemplateID
        /// is read at a fixed offset.
        /// </summary>
        protected unsafe byte* m_pLinkage;

        public UiLinkage(IntPtr pObject) : base(pObject)
        {
            // Fills m_pLinkage from the same pointer the base class receives.
            this.SetObject(pObject);
        }

        public static new UiNameObject CreateCore(IntPtr ptr)
        {
            return new UiLinkage(ptr);
        }

        public new static void Init_NameObject()
        {
            UiNameObject.AddTypeCreator(ClassId, new Func<IntPtr, UiNameObject>(UiLinkage.CreateCore));
        }

        public override unsafe void SetObject(IntPtr pObject)
        {
            base.SetObject(pObject);
            this.m_pLinkage = (byte*) UiNameObject.IntPtrToObjectPtr(pObject);
        }

        public new static UiClassID ClassId
        {
            get { return UiClassID.Linkage; }
        }

        public unsafe uint LinkageTemplateID
        {
            // A uint at byte offset 0x100, which needs m_pLinkage to point at a native object.
            get { return *((uint*) (this.m_pLinkage + 0x100)); }
            set { *((uint*) (this.m_pLinkage + 0x100)) = value; }
        }

        public UiParamInfo[] GetConditionParamCollection()
        {
            BinaryReader reader = this.ReadBlob("ConditionParam");
            // A linkage with no ConditionParam blob yields an empty array rather than null.
            return (reader == null) ? new UiParamInfo[0] : UiParamList.Read(reader);
        }

        public bool GetConditionParam(int index, out UiParamInfo param)
        {
            UiParamInfo[] items = this.GetConditionParamCollection();
            // An index out of range gives a default UiParamInfo and false; with two parameters,
            // index 2 returns false.
            param = (index >= 0 && index < items.Length) ? items[index] : new UiParamInfo();
            return index >= 0 && index < items.Length;
        }

        public void InsertConditionParam(UiParamInfo param)
        {
            // Copies the array that was read into a list, so the new parameter is added after all
            // existing ones.
            List<UiParamInfo> items = new List<UiParamInfo>(this.GetConditionParamCollection());
            items.Add(param);
            this.WriteBlob("ConditionParam", writer => UiParamList.Write(writer, items.ToArray()));
        }

        public void DeleteAllConditionParam()
        {
            // Writes an empty parameter list rather than removing the blob.
            this.WriteBlob("ConditionParam", writer => UiParamList.Write(writer, new UiParamInfo[0]));
        }

        public UiActPackage[] GetActPackageCollection()
        {
            BinaryReader reader = this.ReadBlob("ActPackage");
            if (reader == null)
            {
                return new UiActPackage[0];
            }
            // The leading count sets the number of packages, and each package then begins with its
            // own item count.
            UiActPackage[] packages = new UiActPackage[reader.ReadInt32()];
            for (int i = 0; i < packages.Length; i++)
            {
                UiActItem[] items = new UiActItem[reader.ReadInt32()];
                for (int j = 0; j < items.Length; j++)
                {
                    items[j] = new UiActItem();
                    items[j].IsExecute = reader.ReadBoolean();
                    items[j].DeviceID = reader.ReadUInt32();
                    UiActParam[] pars = new UiActParam[reader.ReadInt32()];
                    for (int k = 0; k < pars.Length; k++)
                    {
                        // Each slot's parameter list is read in the same format UiParamList.Write
                        // produces.
                        pars[k].ParamList = UiParamList.Read(reader);
                    }
                    items[j].SetParamItems(pars);
                }
                packages[i] = new UiActPackage();
                packages[i].SetActItems(items);
            }
            return packages;
        }

        public void InsertActPackage(UiActPackage package)
        {
            List<UiActPackage> packages = new List<UiActPackage>(this.GetActPackageCollection());
            packages.Add(package);
            // Every existing package is written again together with the new one.
            this.WriteActPackages(packages);
        }

        public void DeleteAllActPackage()
        {
            this.WriteActPackages(new List<UiActPackage>());
        }

        private void WriteActPackages(List<UiActPackage> packages)
        {
            this.WriteBlob("ActPackage", writer =>
            {
                // For one package holding one item with two slots, the blob holds 1, 1, the flag,
                // the id, 2 and then two parameter lists.
                writer.Write(packages.Count);
                foreach (UiActPackage package in packages)
                {
                    UiActItem[] items = package.GetActItems() ?? new UiActItem[0];
                    writer.Write(items.Length);
                    foreach (UiActItem item in items)
                    {
                        writer.Write(item.IsExecute);
                        writer.Write(item.DeviceID);
                        UiActParam[] pars = item.GetParamItems() ?? new UiActParam[0];
                        writer.Write(pars.Length);
                        foreach (UiActParam par in pars)
                        {
                            UiParamList.Write(writer, par.ParamList);
                        }
                    }
                }
            });
        }
    }

    /// <summary>
    /// One group of actions of a linkage.
    /// </summary>
    public class UiActPackage
    {
        /// <summary>
        /// Stays null until SetActItems is called, and WriteActPackages treats null as no items.
        /// </summary>
        private UiActItem[] m_ActItems;

        public void SetActItems(UiActItem[] items)
        {
            this.m_ActItems = items;
        }

        public UiActItem[] GetActItems()
        {
            return this.m_ActItems;
        }
    }

    /// <summary>
    /// One action on a device, with its parameter slots.
    /// </summary>
    public class UiActItem
    {
        public bool IsExecute;
        public uint DeviceID;
        /// <summary>
        /// Stays null until SetParamItems is called, and WriteActPackages treats null as no slots.
        /// </summary>
        private UiActParam[] m_ParamItems;

        public void SetParamItems(UiActParam[] items)
        {
            this.m_ParamItems = items;
        }

        public UiActParam[] GetParamItems()
        {
            return this.m_ParamItems;
        }
    }
}
