/*
 * Reads, updates and deletes Device entries in one XML config file, whose path is fixed when the
 * class is first used. GetConf turns each Device element into a Conf, keeps the first entry per
 * model and returns them sorted by model. WriteConf finds the element by the model the Conf had
 * when it was loaded (PreMode), so an edited model overwrites its old element instead of adding a
 * second one; if nothing matches, it appends a new element. DeleteConf matches on the current
 * Mode. All three catch exceptions from their file and XML work and report them through errorMsg
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using System.Collections.ObjectModel;

namespace WelneTro.GenerateConf
{
    using System.Xml.Linq;

    using WelneTro.Services;

    public class Conf_Manager
    {
        /// <summary>
        /// The path is built by string concatenation, so AppPath must end with a directory
        /// separator or the folder name runs into it; the relation file paths below use
        /// Path.Combine instead.
        /// </summary>
        static string filename = WelneTro.Services.UiServices.Path.AppPath + "Config\\DevicePoint\\DevicePointConfig.xml";
        /// <summary>
        /// Returns an empty collection with an empty errorMsg when the file is missing or has no
        /// Device elements. If an exception occurs partway, errorMsg is set and the entries parsed
        /// before the failure are still returned.
        /// </summary>
        public static ObservableCollection<Conf> GetConf(ref string errorMsg)
        {
            errorMsg = string.Empty;
            var models = new ObservableCollection<Conf>();
            // Keys by model, so the result comes out in ascending model order with duplicates
            // dropped. For example, models 5, 2, 5 yield 2 then 5, keeping the first 5 that was
            // read.
            var confs = new SortedDictionary<int, Conf>();
            try
            {

                if (File.Exists(filename))
                {
                    var doc = XDocument.Load(filename);
                    var nodes = doc.Descendants("Device");
                    if (nodes.Count() > 0)
                    {
                        foreach (var node in nodes)
                        {
                            var conf = new Conf();
                            // A missing Model becomes 0, but non-numeric text makes
                            // Convert.ToInt32 throw, and the catch then ends the whole read.
                            conf.Mode = node.Attribute("Model") == null ? 0 : Convert.ToInt32(node.Attribute("Model").Value);
                            // Records the model as loaded, so WriteConf can still locate this
                            // element after the user edits Mode.
                            conf.PreMode = conf.Mode;

                            conf.ConfName = node.Attribute("Name") == null ? "" : node.Attribute("Name").Value;
                            conf.XMLFile = node.Attribute("RelationFile") == null ? "" : node.Attribute("RelationFile").Value;
                            conf.XLSFile = node.Attribute("DevicePointFile") == null ? "" : node.Attribute("DevicePointFile").Value;
                            // These integer attributes use Convert.ToInt32 and throw on bad text,
                            // unlike the restart and restore addresses below, which fall back to
                            // 0.
                            conf.VersionPoint = node.Attribute("VersionPoint") == null ? 0 : Convert.ToInt32(node.Attribute("VersionPoint").Value);
                            conf.SubAddressOffset = node.Attribute("SubAddressOffset") == null ? 0 : Convert.ToInt32(node.Attribute("SubAddressOffset").Value);
                            conf.WriteProtectionAddress = node.Attribute("WriteProtectionAddress") == null ? 0 : Convert.ToInt32(node.Attribute("WriteProtectionAddress").Value);
                            conf.WriteProtectionAddressCount = node.Attribute("WriteProtectionAddressCount") == null ? 0 : Convert.ToInt32(node.Attribute("WriteProtectionAddressCount").Value);
                            conf.WriteProtectionCommand = node.Attribute("WriteProtectionCommand") == null ? 0 : Convert.ToInt32(node.Attribute("WriteProtectionCommand").Value);
                            conf.WriteProtectionData = node.Attribute("WriteProtectionData") == null ? "" : node.Attribute("WriteProtectionData").Value;
                            bool isTrue;
                            int temp;
                            // True only when the attribute exists and bool.TryParse accepts it as
                            // true (case-insensitive). Values such as "1" or "yes" give false.
                            conf.CanRestart = node.Attribute("CanRestart") != null && (bool.TryParse(node.Attribute("CanRestart").Value, out isTrue) ? isTrue : false);
                            // For example, RestartAddress="abc" yields 0 instead of an exception.
                            conf.RestartAddress = node.Attribute("RestartAddress") == null ? 0 : int.TryParse(node.Attribute("RestartAddress").Value, out temp) ? temp : 0;
                            conf.CanRestore = node.Attribute("CanRestore") != null && (bool.TryParse(node.Attribute("CanRestore").Value, out isTrue) ? isTrue : false);
                            conf.RestoreAddress = node.Attribute("RestoreAddress") == null ? 0 : int.TryParse(node.Attribute("RestoreAddress").Value, out temp) ? temp : 0;
                            
                            // A later Device with an already-seen model is ignored.
                            if (!confs.ContainsKey(conf.Mode))
                            {
                                confs.Add(conf.Mode, conf);
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                errorMsg = "读取[Conf]异常：" + ex.Message;
            }
            // Copies the entries in sorted key order into the observable collection the caller
            // binds to.
            foreach (var kv in confs)
            {
                models.Add(kv.Value);
            }
            return models;
        }

        /// <summary>
        /// A null conf returns false with errorMsg left empty. Otherwise the result is true unless
        /// an exception reaches the outer catch.
        /// </summary>
        public static bool WriteConf(Conf conf, ref string errorMsg)
        {
            errorMsg = string.Empty;
            var isSuccess = true;
            if (conf == null)
            {
                return false;
            }
            try
            {

                XDocument doc = null;
                if (!File.Exists(filename))
                {
                    doc = DocumentObject.CreateXDocument();
                }
                else
                {
                    doc = XDocument.Load(filename);
                }
                // Every Device element needs a Model attribute with integer text: a missing one
                // throws NullReferenceException and bad text throws FormatException, both ending
                // in the outer catch.
                var collection = doc.Descendants("Device").Where(n => Convert.ToInt32(n.Attribute("Model").Value) == conf.PreMode);
                if (collection.Count() > 0)
                {
                    // Only the first match is updated; any other element with the same model is
                    // left as it is.
                    var xConf = collection.ElementAt(0);
                    // These paths use the element's stored file names, read before the attributes
                    // are overwritten below, so they point at the previous files.
                    var xmlfile = Path.Combine(UiServices.Path.AppPath, "Config", "DevicePoint", xConf.Attribute("RelationFile").Value);
                    var xlsfile = Path.Combine(UiServices.Path.AppPath, "Config", "DevicePoint", xConf.Attribute("DevicePointFile").Value);
                    try
                    {
                        // The old relation and point files are deleted only when the conf carries
                        // Points. A failed delete is swallowed so the attribute update and save
                        // still happen.
                        if (conf.Points != null)
                        {
                            if (File.Exists(xmlfile))
                            {
                                File.Delete(xmlfile);
                            }
                            if (File.Exists(xlsfile))
                            {
                                File.Delete(xlsfile);
                            }
                        }

                    }
                    catch { }
                    xConf.SetAttributeValue("Name", conf.ConfName);
                    // Writing the new Mode here moves the element to the new model, so a later
                    // read uses the edited value.
                    xConf.SetAttributeValue("Model", conf.Mode);
                    xConf.SetAttributeValue("RelationFile", conf.XMLFile);
                    xConf.SetAttributeValue("DevicePointFile", conf.XLSFile);
                    xConf.SetAttributeValue("VersionPoint", conf.VersionPoint);
                    xConf.SetAttributeValue("SubAddressOffset", conf.SubAddressOffset);
                    xConf.SetAttributeValue("WriteProtectionAddress", conf.WriteProtectionAddress);
                    xConf.SetAttributeValue("WriteProtectionAddressCount", conf.WriteProtectionAddressCount);
                    xConf.SetAttributeValue("WriteProtectionCommand", conf.WriteProtectionCommand);
                    xConf.SetAttributeValue("WriteProtectionData", conf.WriteProtectionData);
                    xConf.SetAttributeValue("CanRestart", conf.CanRestart);
                    xConf.SetAttributeValue("RestartAddress", conf.RestartAddress);
                    xConf.SetAttributeValue("CanRestore", conf.CanRestore);
                    xConf.SetAttributeValue("RestoreAddress", conf.RestoreAddress);

                }
                else
                {
                    var xConf = new XElement("Device");
                    xConf.SetAttributeValue("Name", conf.ConfName);
                    xConf.SetAttributeValue("Model", conf.Mode);
                    xConf.SetAttributeValue("RelationFile", conf.XMLFile);
                    xConf.SetAttributeValue("DevicePointFile", conf.XLSFile);
                    xConf.SetAttributeValue("VersionPoint", conf.VersionPoint);
                    xConf.SetAttributeValue("SubAddressOffset", conf.SubAddressOffset);
                    xConf.SetAttributeValue("WriteProtectionAddress", conf.WriteProtectionAddress);
                    xConf.SetAttributeValue("WriteProtectionAddressCount", conf.WriteProtectionAddressCount);
                    xConf.SetAttributeValue("WriteProtectionCommand", conf.WriteProtectionCommand);
                    xConf.SetAttributeValue("WriteProtectionData", conf.WriteProtectionData);
                    xConf.SetAttributeValue("CanRestart", conf.CanRestart);
                    xConf.SetAttributeValue("RestartAddress", conf.RestartAddress);
                    xConf.SetAttributeValue("CanRestore", conf.CanRestore);
                    xConf.SetAttributeValue("RestoreAddress", conf.RestoreAddress);
                    // Appended when no element has the conf's PreMode, so a new model becomes a
                    // new Device entry.
                    doc.Root.Add(xConf);
                }

                // The whole document is written back. Any failure here sets errorMsg and returns
                // false.
                doc.Save(filename);
            }
            catch (Exception ex)
            {
                errorMsg = "保存[Conf]异常：" + ex.Message;
                isSuccess = false;
            }
            return isSuccess;
        }

        /// <summary>
        /// Matches on current Mode, not PreMode, so a conf whose model was edited but not saved
        /// finds no element. A missing file or no match still returns true.
        /// </summary>
        public static bool DeleteConf(Conf conf, ref string errorMsg)
        {
            errorMsg = string.Empty;
            var isSuccess = true;
            if (conf == null)
            {
                return false;
            }
            try
            {
                if (File.Exists(filename))
                {
                    XDocument doc = XDocument.Load(filename);
                    var collection = doc.Descendants("Device").Where(n => Convert.ToInt32(n.Attribute("Model").Value) == conf.Mode);
                    if (collection.Count() > 0)
                    {
                        var model = collection.ElementAt(0);
                        model.Remove();
                    }

                    // The file is saved even when nothing was removed.
                    doc.Save(filename);
                }

            }
            catch (Exception ex)
            {
                errorMsg = "删除[Conf]异常：" + ex.Message;
                isSuccess = false;
            }
            return isSuccess;
        }
    }
}
