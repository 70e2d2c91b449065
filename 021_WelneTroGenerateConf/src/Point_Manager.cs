/*
 * Stores a device's points in two files under one base folder: an XML file with one DevicePoint
 * element per point holding every field as an attribute, and an XLS table sent through
 * ExcelHepler. Reading uses small helpers that fall back to defaults for missing or unparsable
 * attributes. Writing sorts by Index and overwrites both files, and deleting removes both. Each
 * operation catches exceptions and reports them as text in errorMsg rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using VCom.Windows.Common;
using VCom.Windows.Helper;
using WelneTro.Services;

namespace WelneTro.GenerateConf
{
    /// <summary>
    /// 读写设备的点文件：XML 点关系文件（每个点的全部设置，采集服务按它读写寄存器）和 XLS 点表
    /// （设备管理按它导入通用设备点）。文件名相对 Config\DevicePoint。
    /// </summary>
    public class Point_Manager
    {
        /// <summary>
        /// Path.Combine returns fileName unchanged when it is already absolute, so such a name
        /// bypasses the base folder.
        /// </summary>
        static string GetFullPath(string fileName)
        {
            return Path.Combine(UiServices.Path.AppPath, "Config", "DevicePoint", fileName);
        }

        /// <summary>
        /// 读取 XML 点关系文件中的点，按点索引排序。文件不存在时返回空集合；读取异常时 errorMsg
        /// 给出原因，返回异常前读到的点。
        /// </summary>
        public static ObservableCollection<Point> GetPoints(string xmlFile, string xlsFile, ref string errorMsg)
        {
            // Cleared first, so an empty errorMsg after the call means the read succeeded.
            errorMsg = string.Empty;
            var points = new List<Point>();
            try
            {
                var filename = GetFullPath(xmlFile);
                // A missing file is not an error: the result is an empty collection and errorMsg
                // stays empty.
                if (File.Exists(filename))
                {
                    var doc = XDocument.Load(filename);
                    // Descendants matches DevicePoint at any depth, so the name of the root
                    // element does not matter to the reader.
                    foreach (var node in doc.Descendants("DevicePoint"))
                    {
                        var point = new Point();
                        // GetInt turns a missing or non-numeric attribute into 0.
                        point.Index = GetInt(node, "Index");
                        point.PointName = GetString(node, "Name");
                        point.Address = GetInt(node, "Address");
                        point.Count = GetInt(node, "Count");
                        point.Bit = GetInt(node, "Bit");
                        point.ReadCommand = GetInt(node, "ReadCommand");
                        point.WriteSingleCommand = GetInt(node, "WriteSingleCommand");
                        point.WriteMultipleCommand = GetInt(node, "WriteMultipleCommand");
                        point.Type = GetString(node, "Type");
                        DataConversionType conversionType;
                        // A missing or unknown name leaves ConversionType at whatever a new Point
                        // holds; this reads back the name written by WritePoints.
                        if (Enum.TryParse(GetString(node, "ConversionType"), out conversionType))
                        {
                            point.ConversionType = conversionType;
                        }
                        point.ValueLength = GetInt(node, "ValueLength");
                        // The defaults for missing attributes are false for write protection and
                        // auto-upload, and true for IsSupportHide.
                        point.IsWriteProtection = GetBool(node, "IsWriteProtection", false);
                        point.IsAutoUpload = GetBool(node, "IsAutoUpload", false);
                        point.IsSupportHide = GetBool(node, "IsSupportHide", true);
                        point.PointType = GetInt(node, "PointType");
                        point.Direction = GetInt(node, "Direction");
                        point.DeviceType = GetInt(node, "DeviceType");
                        point.SubDeviceType = GetInt(node, "SubDeviceType");
                        uint maxValue;
                        // Parsed as uint, so a negative, missing or non-numeric MaxValue becomes
                        // 0.
                        point.MaxValue = uint.TryParse(GetString(node, "MaxValue"), out maxValue) ? maxValue : 0;
                        point.MinValue = GetInt(node, "MinValue");
                        point.Value = GetInt(node, "Value");
                        point.SaveTimeSpan = GetInt(node, "SaveTimeSpan");
                        point.Area = GetString(node, "Area");
                        point.Description = GetString(node, "Description");
                        point.DisplayType = GetInt(node, "DisplayType");
                        point.Decimal = GetInt(node, "Decimal");
                        point.Unit = GetString(node, "Unit");
                        double ratio;
                        // Invariant culture matches how WritePoints saves Ratio, so "0.5" reads
                        // the same on any system locale. A missing or bad value becomes 1, not 0.
                        point.Ratio = double.TryParse(GetString(node, "Ratio"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out ratio) ? ratio : 1;
                        points.Add(point);
                    }
                }
            }
            catch (Exception ex)
            {
                // The loop stops at the first exception; the points already added are still
                // returned, sorted.
                errorMsg = "读取[Point]异常：" + ex.Message;
            }
            // OrderBy is stable, so points with equal Index keep their order from the file.
            return new ObservableCollection<Point>(points.OrderBy(p => p.Index));
        }

        /// <summary>
        /// 写 XML 点关系文件和 XLS 点表（覆盖原文件）。points 为 null 时（点未加载过）原文件不变。
        /// </summary>
        public static bool WritePoints(ObservableCollection<Point> points, string xmlFile, string xlsFile, ref string errorMsg)
        {
            errorMsg = string.Empty;
            // With a null collection nothing is written and the call reports success.
            if (points == null)
            {
                return true;
            }
            try
            {
                var xmlFullPath = GetFullPath(xmlFile);
                // Creates Config\DevicePoint if it is missing, so that Save does not fail on a
                // missing folder.
                Directory.CreateDirectory(Path.GetDirectoryName(xmlFullPath));
                // The root name differs from the one in DocumentObject, which is harmless for
                // reading because GetPoints searches by descendant name.
                var root = new XElement("DevicePoints");
                foreach (var point in points.OrderBy(p => p.Index))
                {
                    var node = new XElement("DevicePoint");
                    node.SetAttributeValue("Index", point.Index);
                    // SetAttributeValue removes an attribute when given null, so null strings are
                    // written as "" to keep every attribute present.
                    node.SetAttributeValue("Name", point.PointName ?? "");
                    node.SetAttributeValue("Address", point.Address);
                    node.SetAttributeValue("Count", point.Count);
                    node.SetAttributeValue("Bit", point.Bit);
                    node.SetAttributeValue("ReadCommand", point.ReadCommand);
                    node.SetAttributeValue("WriteSingleCommand", point.WriteSingleCommand);
                    node.SetAttributeValue("WriteMultipleCommand", point.WriteMultipleCommand);
                    node.SetAttributeValue("Type", point.Type ?? "");
                    // The enum name is written so that Enum.TryParse in GetPoints can restore it.
                    node.SetAttributeValue("ConversionType", point.ConversionType.ToString());
                    node.SetAttributeValue("ValueLength", point.ValueLength);
                    // Booleans are saved as "True" or "False"; bool.TryParse ignores case, so they
                    // read back unchanged.
                    node.SetAttributeValue("IsWriteProtection", point.IsWriteProtection);
                    node.SetAttributeValue("IsAutoUpload", point.IsAutoUpload);
                    node.SetAttributeValue("IsSupportHide", point.IsSupportHide);
                    node.SetAttributeValue("PointType", point.PointType);
                    node.SetAttributeValue("Direction", point.Direction);
                    node.SetAttributeValue("DeviceType", point.DeviceType);
                    node.SetAttributeValue("SubDeviceType", point.SubDeviceType);
                    node.SetAttributeValue("MaxValue", point.MaxValue);
                    node.SetAttributeValue("MinValue", point.MinValue);
                    node.SetAttributeValue("Value", point.Value);
                    node.SetAttributeValue("SaveTimeSpan", point.SaveTimeSpan);
                    node.SetAttributeValue("Area", point.Area ?? "");
                    node.SetAttributeValue("Description", point.Description ?? "");
                    node.SetAttributeValue("DisplayType", point.DisplayType);
                    node.SetAttributeValue("Decimal", point.Decimal);
                    node.SetAttributeValue("Unit", point.Unit ?? "");
                    node.SetAttributeValue("Ratio", point.Ratio.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    root.Add(node);
                }
                // Overwrites any existing file. The XML is saved before the XLS, so if the XLS
                // step fails, the new XML sits beside the old table.
                new XDocument(new XDeclaration("1.0", "utf-8", "yes"), root).Save(xmlFullPath);

                // XLS 点表：与设备管理导出的通用设备点列相同
                DataTable dt = new DataTable();
                // Columns added by name only are string-typed, so the numbers set below are stored
                // as text.
                foreach (var column in new[] { "DeviceClassId", "PointIndex", "PointClassId", "PointName", "PointInputOutPut",
                    "OpenAndClose0Value", "OpenAndClose1Value", "OpenAndClosePulseLength", "Unit", "Formula",
                    "DynamicPointOrValuePoint", "SaveTime", "Accuracy", "IsDisplay", "IsSave", "IsPointSave",
                    "PointSaveTime", "SaveThreshold", "Isless", "SavePointExpression", "DevicePointDisplayFormat" })
                {
                    dt.Columns.Add(column);
                }
                foreach (var point in points.OrderBy(p => p.Index))
                {
                    DataRow dr = dt.NewRow();
                    // Only some fields map across: DeviceType, Index, PointType, name, Direction,
                    // Unit, Description, SaveTimeSpan, Decimal and DisplayType. Every other column
                    // gets a fixed 0, 1 or "".
                    dr["DeviceClassId"] = point.DeviceType;
                    dr["PointIndex"] = point.Index;
                    dr["PointClassId"] = point.PointType;
                    dr["PointName"] = point.PointName ?? "";
                    dr["PointInputOutPut"] = point.Direction;
                    dr["OpenAndClose0Value"] = 0;
                    dr["OpenAndClose1Value"] = 0;
                    dr["OpenAndClosePulseLength"] = 0;
                    dr["Unit"] = point.Unit ?? "";
                    dr["Formula"] = "";
                    dr["DynamicPointOrValuePoint"] = point.Description ?? "";
                    dr["SaveTime"] = point.SaveTimeSpan;
                    dr["Accuracy"] = point.Decimal;
                    dr["IsDisplay"] = 1;
                    dr["IsSave"] = 0;
                    dr["IsPointSave"] = 0;
                    dr["PointSaveTime"] = 0;
                    dr["SaveThreshold"] = "";
                    dr["Isless"] = 0;
                    dr["SavePointExpression"] = "";
                    dr["DevicePointDisplayFormat"] = point.DisplayType;
                    dt.Rows.Add(dr);
                }
                DataSet ds = new DataSet();
                ds.Tables.Add(dt);
                // A false result from the export is reported with the XLS file name, since there
                // is no exception message to give.
                if (!ExcelHepler.Export(ds, GetFullPath(xlsFile)))
                {
                    errorMsg = "保存[Point]异常：" + xlsFile;
                    return false;
                }
            }
            catch (Exception ex)
            {
                errorMsg = "保存[Point]异常：" + ex.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// 删除设备的 XML 点关系文件和 XLS 点表，文件不存在也算成功
        /// </summary>
        public static bool DeletePoints(string xmlFile, string xlsFile, ref string errorMsg)
        {
            errorMsg = string.Empty;
            try
            {
                // The XML file is deleted first; if that throws, the XLS file is left in place and
                // false is returned.
                foreach (var file in new[] { GetFullPath(xmlFile), GetFullPath(xlsFile) })
                {
                    if (File.Exists(file))
                    {
                        File.Delete(file);
                    }
                }
            }
            catch (Exception ex)
            {
                errorMsg = "删除[Point]异常：" + ex.Message;
                return false;
            }
            return true;
        }

        static string GetString(XElement node, string name)
        {
            // A missing attribute yields "", which makes every parse helper fall back to its
            // default.
            return node.Attribute(name) == null ? "" : node.Attribute(name).Value;
        }

        static int GetInt(XElement node, string name)
        {
            int value;
            // For example, "12" gives 12, while "", "abc" and "0x10" give 0.
            return int.TryParse(GetString(node, name), out value) ? value : 0;
        }

        static bool GetBool(XElement node, string name, bool defaultValue)
        {
            bool value;
            // Only "true" or "false" in any case parse; "1", "yes" or a missing attribute give
            // defaultValue.
            return bool.TryParse(GetString(node, name), out value) ? value : defaultValue;
        }
    }
}
