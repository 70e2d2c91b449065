/*
 * Builds a settings block that returns a network device to default values, sends it to the device,
 * and stores default blocks for each model on disk. SetDefaultSetting takes the device's current
 * settings bytes and picks a struct layout by comparing their length with each struct's marshalled
 * size. It then overwrites the network and service fields, either from a stored default block for
 * the device's model or from built-in literals. The re-marshalled bytes go to
 * DeviceSettingManager.Single.SetNetWorkDeviceData. Stored defaults live in Config/DefaultSetting
 * under the application base directory: DefaultSettingFileConfig.xml maps a Model attribute to a
 * File attribute, and that file holds the raw bytes, which SaveDefaultSetting writes and
 * GetDefaultSettingInfo reads back.
 */
using System;
using System.Linq;
using VCom.DeviceAPI;
using System.Xml.Linq;
using System.IO;
using System.Runtime.InteropServices;
using WelneTro;

namespace SyvoRo.Common.DeviceSettingAbout
{
    /// <summary>
    /// Keeps no fields apart from the singleton reference, so every call works only from its
    /// arguments and the files on disk.
    /// </summary>
    public class DefaultSettingManager
    {
        /// <summary>
        /// Backing field for Single; it stays null until Single is first read.
        /// </summary>
        private static DefaultSettingManager s_Manager;
        /// <summary>
        /// Creates the instance on the first read and returns that same object on every later read.
        /// </summary>
        public static DefaultSettingManager Single
        {
            get
            {
                if (s_Manager == null)
                {
                    s_Manager = new DefaultSettingManager();
                }
                return s_Manager;
            }
        }
        /// <summary>
        /// Private, so callers cannot create other instances and must go through Single.
        /// </summary>
        private DefaultSettingManager()
        {
        }

        /// <summary>
        /// Returns the stored default bytes for a model, or null in any of these cases: the config
        /// XML is absent or cannot be loaded or queried; no Device entry has a Model equal to
        /// modelId as decimal text; the entry names an empty file; or the named file is missing or
        /// unreadable. Errors are logged through TestHelper.OutputMsg and never thrown. Example:
        /// modelId 1234 matches Device Model="1234" File="1234.stf", and the bytes of
        /// Config/DefaultSetting/1234.stf are returned.
        /// </summary>
        private byte[] GetDefaultSettingInfo(int modelId)
        {
            // Stays null on every failure path, so callers handle "no stored defaults" and "failed
            // to load" the same way.
            byte[] reslut = null;
            // The path is built from the application base directory rather than the working
            // directory, so the same folder is used wherever the process was started.
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "DefaultSetting", "DefaultSettingFileConfig.xml");
            if (File.Exists(path))
            {
                // An empty value means no mapping was found, and the second stage below is then
                // skipped.
                string fileName = "";
                try
                {
                    XElement xEle = XElement.Load(path);
                    if (xEle != null)
                    {
                        // Only Device children are searched, and the match is on exact text, so
                        // "0123" does not match model 123. A Device element without a Model
                        // attribute makes Value throw when the query is enumerated; the catch
                        // below logs that and fileName stays empty.
                        var collections = xEle.Elements("Device").Where(tempElement => tempElement.Attribute("Model").Value == modelId.ToString());
                        // Count and First each enumerate the query. If several Device entries
                        // share the model, the first one in document order wins.
                        if (collections.Count() > 0)
                        {
                            XElement element = collections.First();
                            // A matching element without a File attribute throws here; the catch
                            // logs it and fileName stays empty.
                            fileName = element.Attribute("File").Value;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A load or query failure is only logged. Execution continues with fileName
                    // empty, so null is returned.
                    TestHelper.OutputMsg("加载DefaultSettingFileConfig.xml文件出错，原因：" + ex.Message, true);
                }
                // This point is still reached after a load error, but the check then fails because
                // fileName was never set.
                if (!string.IsNullOrEmpty(fileName))
                {
                    // The File attribute is combined with the same folder. Path.Combine returns
                    // the attribute unchanged when it is a rooted path.
                    path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "DefaultSetting", fileName);
                    // A mapping to a file that does not exist also yields null, and no message is
                    // logged.
                    if (File.Exists(path))
                    {
                        try
                        {
                            // The whole file is returned as it is, and its length is not checked
                            // against any struct size here. The caller parses it with whatever
                            // layout it has chosen.
                            reslut = File.ReadAllBytes(path);
                        }
                        catch (Exception ex)
                        {
                            // A read error is logged with the full path, and the result stays
                            // null.
                            TestHelper.OutputMsg(string.Format("加载{0}配置文件出错，原因：{1}", path, ex.Message), true);
                        }
                    }
                }
            }
            return reslut;
        }

        /// <summary>
        /// Returns true only when settingData is non-null, its length matches one of the known
        /// layouts, and SetNetWorkDeviceData reports success. It returns false when settingData is
        /// null, when no layout matches, or when any exception occurs while parsing or sending.
        /// Fields that the chosen branch does not assign keep the values parsed from settingData.
        /// passowrd goes into the Password field of the layouts that set one, except CustomA, which
        /// takes encryptPassowrd instead.
        /// </summary>
        public bool SetDefaultSetting(SearchNetworkDeviceInfo searchInfo, byte[] settingData, uint passowrd, byte[] encryptPassowrd = null)
        {
            // Stays false unless the send below runs and succeeds.
            bool result = false;
            // Stored defaults are looked up by the searched device's model before settingData is
            // checked, so the config file is read even when settingData is null. When this returns
            // null, each branch falls back to the literal values in its else block.
            byte[] bArray = GetDefaultSettingInfo((int)searchInfo.dwModel);
            if (settingData != null)
            {
                try
                {
                    // Stays null when no layout size matches, which skips the send and leaves
                    // result false.
                    byte[] needToSet = null;
                    // Logs the length and a hex dump. BitConverter.ToString gives "01-02-0A" for
                    // the bytes 1, 2, 10, and the Replace turns that into "01 02 0A".
                    TestHelper.OutputMsg("默认设置数据长度：" + settingData.Length + "数据：" + BitConverter.ToString(settingData, 0).Replace("-", " "), true);
                    // Layouts are told apart only by exact byte length, tested in this order. If
                    // two struct types ever marshal to the same size, the earlier branch takes the
                    // data. Every branch has the same steps: parse settingData, copy the listed
                    // fields from the stored defaults or set literals, apply a password where the
                    // layout does, then marshal back.
                    if (settingData.Length == Marshal.SizeOf(typeof(OldDeviceSettingStruct)))
                    {
                        // The parsed struct starts with every field as the device sent it; only
                        // the fields assigned below change.
                        OldDeviceSettingStruct enable = (OldDeviceSettingStruct)VCom.Windows.Common.DeviceDataParse.BytesToStruct(settingData, typeof(OldDeviceSettingStruct));
                        // When stored defaults exist they take priority over the built-in
                        // literals. The device's own values survive only in fields that neither
                        // path assigns.
                        if (bArray != null)
                        {
                            // The stored block is parsed with the layout chosen from settingData's
                            // length; the stored block's own length is not compared.
                            OldDeviceSettingStruct tempEnableTime = (OldDeviceSettingStruct)VCom.Windows.Common.DeviceDataParse.BytesToStruct(bArray, typeof(OldDeviceSettingStruct));
                            // Only the name and IP-related fields are taken from the stored
                            // defaults for this layout; everything else stays as the device sent
                            // it.
                            enable.Name = tempEnableTime.Name;
                            enable.AutoIPAddress = tempEnableTime.AutoIPAddress;
                            enable.IPAddr = tempEnableTime.IPAddr;
                            enable.Mask = tempEnableTime.Mask;
                            enable.GateWay = tempEnableTime.GateWay;
                        }
                        else
                        {
                            // The built-in fallback for this layout leaves Name as the device sent
                            // it. Every other layout's fallback clears Name to an empty string.
                            enable.AutoIPAddress = 0;
                            enable.IPAddr = new byte[] { 10, 1, 1, 11 };
                            enable.Mask = new byte[] { 255, 0, 0, 0 };
                            enable.GateWay = new byte[] { 10, 1, 1, 200 };
                        }
                        // Marshalled back with the same layout. This branch assigns no password.
                        needToSet = VCom.Windows.Common.DeviceDataParse.StructToBytes(enable);
                    }
                    else if (settingData.Length == Marshal.SizeOf(typeof(OldServerDeviceSettingStruct)))
                    {
                        // The network fields of this layout sit in a nested DeviceSetting value.
                        // The nested assignments below change the copy held in the local server
                        // itself.
                        OldServerDeviceSettingStruct server = (OldServerDeviceSettingStruct)VCom.Windows.Common.DeviceDataParse.BytesToStruct(settingData, typeof(OldServerDeviceSettingStruct));
                        if (bArray != null)
                        {
                            OldServerDeviceSettingStruct tempServer = (OldServerDeviceSettingStruct)VCom.Windows.Common.DeviceDataParse.BytesToStruct(bArray, typeof(OldServerDeviceSettingStruct));
                            server.DeviceSetting.Name = tempServer.DeviceSetting.Name;
                            server.DeviceSetting.AutoIPAddress = tempServer.DeviceSetting.AutoIPAddress;
                            server.DeviceSetting.IPAddr = tempServer.DeviceSetting.IPAddr;
                            server.DeviceSetting.Mask = tempServer.DeviceSetting.Mask;
                            server.DeviceSetting.GateWay = tempServer.DeviceSetting.GateWay;
                            // Besides the nested network fields, this layout also copies the
                            // upload flag, DNS server, server name and port, and work type.
                            server.AutoUploadData = tempServer.AutoUploadData;
                            server.DnsServer = tempServer.DnsServer;
                            server.ServerName = tempServer.ServerName;
                            server.ServerPort = tempServer.ServerPort;
                            server.WorkType = tempServer.WorkType;
                        }
                        else
                        {
                            // Unlike the first layout, the fallback here clears Name. As in the
                            // first layout, no password is applied afterwards.
                            server.DeviceSetting.Name = "";
                            server.DeviceSetting.AutoIPAddress = 0;
                            server.DeviceSetting.IPAddr = new byte[] { 10, 1, 1, 11 };
                            server.DeviceSetting.Mask = new byte[] { 255, 0, 0, 0 };
                            server.DeviceSetting.GateWay = new byte[] { 10, 1, 1, 200 };
                            server.AutoUploadData = 0;
                            server.DnsServer = new byte[] { 8, 8, 8, 8 };
                            server.ServerName = "";
                            server.ServerPort = 0;
                            server.WorkType = 0;
                        }
                        needToSet = VCom.Windows.Common.DeviceDataParse.StructToBytes(server);
                    }
                    else if (settingData.Length == Marshal.SizeOf(typeof(NewDeviceSettingStruct)))
                    {
                        // From this layout on, the caller's password is forced in after the copy
                        // or fallback step.
                        NewDeviceSettingStruct device = (NewDeviceSettingStruct)VCom.Windows.Common.DeviceDataParse.BytesToStruct(settingData, typeof(NewDeviceSettingStruct));
                        if (bArray != null)
                        {
                            NewDeviceSettingStruct tempDevice = (NewDeviceSettingStruct)VCom.Windows.Common.DeviceDataParse.BytesToStruct(bArray, typeof(NewDeviceSettingStruct));
                            device.Name = tempDevice.Name;
                            device.AutoIPAddress = tempDevice.AutoIPAddress;
                            device.IPAddr = tempDevice.IPAddr;
                            device.Mask = tempDevice.Mask;
                            device.GateWay = tempDevice.GateWay;
                            device.AutoUploadData = tempDevice.AutoUploadData;
                            // DeviceId is taken from the stored defaults here as well as the
                            // network fields.
                            device.DeviceId = tempDevice.DeviceId;
                            device.DnsServer = tempDevice.DnsServer;
                            device.ServerName = tempDevice.ServerName;
                            device.ServerPort = tempDevice.ServerPort;
                            device.WorkType = tempDevice.WorkType;
                            // The stored Password is copied only to be overwritten by passowrd
                            // after the if/else, so it never reaches the device.
                            device.Password = tempDevice.Password;
                            device.ListenPort = tempDevice.ListenPort;
                        }
                        else
                        {
                            device.Name = "";
                            device.AutoIPAddress = 0;
                            device.IPAddr = new byte[] { 10, 1, 1, 11 };
                            device.Mask = new byte[] { 255, 0, 0, 0 };
                            device.GateWay = new byte[] { 10, 1, 1, 200 };
                            device.AutoUploadData = 0;
                            device.DeviceId = 0;
                            device.DnsServer = new byte[] { 8, 8, 8, 8 };
                            device.ServerName = "";
                            device.ServerPort = 0;
                            device.WorkType = 0;
                            // This zero is likewise replaced by passowrd below.
                            device.Password = 0;
                            device.ListenPort = 502;
                        }
                        // Applied after both branches, so the caller's password overrides both
                        // stored and built-in values for this layout.
                        device.Password = passowrd;
                        needToSet = VCom.Windows.Common.DeviceDataParse.StructToBytes(device);
                    }
                    else if (settingData.Length == Marshal.SizeOf(typeof(ZGBDeviceSettingStruct)))
                    {
                        // Same field set and sequence as the previous layout: copy or fallback,
                        // then the caller's password.
                        ZGBDeviceSettingStruct temp = (ZGBDeviceSettingStruct)VCom.Windows.Common.DeviceDataParse.BytesToStruct(settingData, typeof(ZGBDeviceSettingStruct));
                        if (bArray != null)
                        {
                            ZGBDeviceSettingStruct temp1 = (ZGBDeviceSettingStruct)VCom.Windows.Common.DeviceDataParse.BytesToStruct(bArray, typeof(ZGBDeviceSettingStruct));
                            temp.Name = temp1.Name;
                            temp.AutoIPAddress = temp1.AutoIPAddress;
                            temp.IPAddr = temp1.IPAddr;
                            temp.Mask = temp1.Mask;
                            temp.GateWay = temp1.GateWay;
                            temp.AutoUploadData = temp1.AutoUploadData;
                            temp.DeviceId = temp1.DeviceId;
                            temp.DnsServer = temp1.DnsServer;
                            temp.ServerName = temp1.ServerName;
                            temp.ServerPort = temp1.ServerPort;
                            temp.WorkType = temp1.WorkType;
                            temp.Password = temp1.Password;
                            temp.ListenPort = temp1.ListenPort;
                        }
                        else
                        {
                            temp.Name = "";
                            temp.AutoIPAddress = 0;
                            temp.IPAddr = new byte[] { 10, 1, 1, 11 };
                            temp.Mask = new byte[] { 255, 0, 0, 0 };
                            temp.GateWay = new byte[] { 10, 1, 1, 200 };
                            temp.AutoUploadData = 0;
                            temp.DeviceId = 0;
                            temp.DnsServer = new byte[] { 8, 8, 8, 8 };
                            temp.ServerName = "";
                            temp.ServerPort = 0;
                            temp.WorkType = 0;
                            temp.Password = 0;
                            temp.ListenPort = 502;
                        }
                        // Same override as the previous layout.
                        temp.Password = passowrd;
                        needToSet = VCom.Windows.Common.DeviceDataParse.StructToBytes(temp);
                    }
                    else if (settingData.Length == Marshal.SizeOf(typeof(DeviceComSettingStruct)))
                    {
                        // This layout adds nested SocketSetting and ComSetting blocks. Both are
                        // copied field by field from the stored defaults or given literal
                        // fallbacks, and the nested assignments change device itself.
                        DeviceComSettingStruct device = (DeviceComSettingStruct)VCom.Windows.Common.DeviceDataParse.BytesToStruct(settingData, typeof(DeviceComSettingStruct));
                        if (bArray != null)
                        {
                            DeviceComSettingStruct temp = (DeviceComSettingStruct)VCom.Windows.Common.DeviceDataParse.BytesToStruct(bArray, typeof(DeviceComSettingStruct));
                            device.Name = temp.Name;
                            device.AutoIPAddress = temp.AutoIPAddress;
                            device.IPAddr = temp.IPAddr;
                            device.Mask = temp.Mask;
                            device.GateWay = temp.GateWay;
                            device.AutoUploadData = temp.AutoUploadData;
                            device.DeviceId = temp.DeviceId;
                            device.DnsServer = temp.DnsServer;
                            device.ServerName = temp.ServerName;
                            device.ServerPort = temp.ServerPort;
                            device.WorkType = temp.WorkType;
                            device.Password = temp.Password;
                            device.ListenPort = temp.ListenPort;
                            device.SocketSetting.WorkType = temp.SocketSetting.WorkType;
                            device.SocketSetting.Port = temp.SocketSetting.Port;
                            device.SocketSetting.ServerName = temp.SocketSetting.ServerName;
                            device.SocketSetting.ServerPort = temp.SocketSetting.ServerPort;
                            device.SocketSetting.IsUseVCom = temp.SocketSetting.IsUseVCom;
                            device.ComSetting.Baudrate = temp.ComSetting.Baudrate;
                            device.ComSetting.Databit = temp.ComSetting.Databit;
                            device.ComSetting.Parity = temp.ComSetting.Parity;
                            device.ComSetting.Stopbit = temp.ComSetting.Stopbit;
                            device.ComSetting.WorkType = temp.ComSetting.WorkType;
                            device.ComSetting.FlowControl = temp.ComSetting.FlowControl;
                            device.ComSetting.BytesIntervalTimeOut = temp.ComSetting.BytesIntervalTimeOut;
                            device.ComSetting.MaxFrameLength = temp.ComSetting.MaxFrameLength;
                        }
                        else
                        {
                            device.Name = "";
                            device.AutoIPAddress = 0;
                            device.IPAddr = new byte[] { 10, 1, 1, 11 };
                            device.Mask = new byte[] { 255, 0, 0, 0 };
                            device.GateWay = new byte[] { 10, 1, 1, 200 };
                            device.AutoUploadData = 0;
                            device.DeviceId = 0;
                            device.DnsServer = new byte[] { 8, 8, 8, 8 };
                            device.ServerName = "";
                            device.ServerPort = 0;
                            device.WorkType = 0;
                            device.Password = 0;
                            device.ListenPort = 502;
                            device.SocketSetting.WorkType = 0;
                            device.SocketSetting.Port = 7000;
                            // SocketSetting.ServerName is a string here, unlike IPAddr, Mask and
                            // GateWay, which are byte arrays.
                            device.SocketSetting.ServerName = "10.1.1.1";
                            device.SocketSetting.ServerPort = 8000;
                            device.SocketSetting.IsUseVCom = 1;
                            device.ComSetting.Baudrate = 9600;
                            device.ComSetting.Databit = 8;
                            device.ComSetting.Parity = 0;
                            device.ComSetting.Stopbit = 1;
                            device.ComSetting.WorkType = 2;
                            device.ComSetting.FlowControl = 0;
                            // BytesIntervalTimeOut falls back to 50 in this nested-serial layout,
                            // while the Converter layout's IntervalTimeOut falls back to 5.
                            device.ComSetting.BytesIntervalTimeOut = 50;
                            device.ComSetting.MaxFrameLength = 0;
                        }
                        // The caller's password again overrides both branches.
                        device.Password = passowrd;
                        needToSet = VCom.Windows.Common.DeviceDataParse.StructToBytes(device);
                    }
                    else if (settingData.Length == Marshal.SizeOf(typeof(CustomASettingStruct)))
                    {
                        // The CustomA layout also stamps the current time and the value returned
                        // by CustomABaseInfoSettingPage.GetPCMAC into the block, in both branches.
                        CustomASettingStruct device = (CustomASettingStruct)VCom.Windows.Common.DeviceDataParse.BytesToStruct(settingData, typeof(CustomASettingStruct));
                        if (bArray != null)
                        {
                            CustomASettingStruct temp = (CustomASettingStruct)VCom.Windows.Common.DeviceDataParse.BytesToStruct(bArray, typeof(CustomASettingStruct));
                            // Password, Time and MAC are written before the copy loop, and
                            // Password is then overwritten from the stored defaults, so the
                            // caller's encryptPassowrd is applied again after both branches.
                            device.Password = encryptPassowrd;
                            // Time is the whole seconds between DateTime.Now and midnight of the
                            // 1970 base, truncated by the cast to uint; a moment one day past the
                            // base gives 86400. DateTime.Now is local time, so the count runs from
                            // local midnight rather than UTC.
                            device.Time = (uint)((DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds);
                            device.MAC = CustomABaseInfoSettingPage.GetPCMAC();
                            device.Name = temp.Name;
                            device.AutoIPAddress = temp.AutoIPAddress;
                            device.IPAddr = temp.IPAddr;
                            device.Mask = temp.Mask;
                            device.GateWay = temp.GateWay;
                            device.AutoUploadData = temp.AutoUploadData;
                            device.DeviceId = temp.DeviceId;
                            device.DnsServer = temp.DnsServer;
                            device.ServerName = temp.ServerName;
                            device.ServerPort = temp.ServerPort;
                            device.WorkType = temp.WorkType;
                            device.Password = temp.Password;
                            device.ListenPort = temp.ListenPort;
                            device.SocketSetting.WorkType = temp.SocketSetting.WorkType;
                            device.SocketSetting.Port = temp.SocketSetting.Port;
                            device.SocketSetting.ServerName = temp.SocketSetting.ServerName;
                            device.SocketSetting.ServerPort = temp.SocketSetting.ServerPort;
                            device.SocketSetting.IsUseVCom = temp.SocketSetting.IsUseVCom;
                            device.ComSetting.Baudrate = temp.ComSetting.Baudrate;
                            device.ComSetting.Databit = temp.ComSetting.Databit;
                            device.ComSetting.Parity = temp.ComSetting.Parity;
                            device.ComSetting.Stopbit = temp.ComSetting.Stopbit;
                            device.ComSetting.WorkType = temp.ComSetting.WorkType;
                            device.ComSetting.FlowControl = temp.ComSetting.FlowControl;
                            device.ComSetting.BytesIntervalTimeOut = temp.ComSetting.BytesIntervalTimeOut;
                            device.ComSetting.MaxFrameLength = temp.ComSetting.MaxFrameLength;
                        }
                        else
                        {
                            // This fallback never sets Password to 0. It takes encryptPassowrd
                            // directly, which is null when the caller omits that argument.
                            device.Password = encryptPassowrd;
                            device.Time = (uint)((DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds);
                            device.MAC = CustomABaseInfoSettingPage.GetPCMAC();
                            device.Name = "";
                            device.AutoIPAddress = 0;
                            device.IPAddr = new byte[] { 10, 1, 1, 11 };
                            device.Mask = new byte[] { 255, 0, 0, 0 };
                            device.GateWay = new byte[] { 10, 1, 1, 200 };
                            device.AutoUploadData = 0;
                            device.DeviceId = 0;
                            device.DnsServer = new byte[] { 8, 8, 8, 8 };
                            device.ServerName = "";
                            device.ServerPort = 0;
                            device.WorkType = 0;
                            device.ListenPort = 502;
                            device.SocketSetting.WorkType = 0;
                            device.SocketSetting.Port = 7000;
                            device.SocketSetting.ServerName = "10.1.1.1";
                            device.SocketSetting.ServerPort = 8000;
                            device.SocketSetting.IsUseVCom = 1;
                            device.ComSetting.Baudrate = 9600;
                            device.ComSetting.Databit = 8;
                            device.ComSetting.Parity = 0;
                            device.ComSetting.Stopbit = 1;
                            device.ComSetting.WorkType = 2;
                            device.ComSetting.FlowControl = 0;
                            device.ComSetting.BytesIntervalTimeOut = 50;
                            device.ComSetting.MaxFrameLength = 0;
                        }
                        // In this layout the override uses encryptPassowrd rather than passowrd.
                        device.Password = encryptPassowrd;
                        needToSet = VCom.Windows.Common.DeviceDataParse.StructToBytes(device);
                    }
                    else if (settingData.Length == Marshal.SizeOf(typeof(ConverterSettingStruct)))
                    {
                        // The Converter layout keeps its serial fields at the top level rather
                        // than in a nested ComSetting, and it copies no AutoUploadData.
                        ConverterSettingStruct device = (ConverterSettingStruct)VCom.Windows.Common.DeviceDataParse.BytesToStruct(settingData, typeof(ConverterSettingStruct));
                        if (bArray != null)
                        {
                            // Logs only the stored block's length; that length is not compared
                            // with this layout's size before parsing.
                            TestHelper.OutputMsg("读取到默认配置，数据长度：" + (bArray.Length), true);
                            ConverterSettingStruct temp = (ConverterSettingStruct)VCom.Windows.Common.DeviceDataParse.BytesToStruct(bArray, typeof(ConverterSettingStruct));
                            device.Name = temp.Name;
                            device.AutoIPAddress = temp.AutoIPAddress;
                            device.IPAddr = temp.IPAddr;
                            device.Mask = temp.Mask;
                            device.GateWay = temp.GateWay;
                            device.DeviceId = temp.DeviceId;
                            device.DnsServer = temp.DnsServer;
                            device.ServerName = temp.ServerName;
                            device.ServerPort = temp.ServerPort;
                            device.WorkType = temp.WorkType;
                            device.Password = temp.Password;
                            device.ListenPort = temp.ListenPort;
                            device.Baudrate = temp.Baudrate;
                            device.Databit = temp.Databit;
                            device.Parity = temp.Parity;
                            device.Stopbit = temp.Stopbit;
                            device.FlowControl = temp.FlowControl;
                            device.IntervalTimeOut = temp.IntervalTimeOut;
                            device.SerialPortWorkType = temp.SerialPortWorkType;
                        }
                        else
                        {
                            device.Name = "";
                            device.AutoIPAddress = 0;
                            device.IPAddr = new byte[] { 10, 1, 1, 11 };
                            device.Mask = new byte[] { 255, 0, 0, 0 };
                            device.GateWay = new byte[] { 10, 1, 1, 200 };
                            device.DeviceId = 0;
                            device.DnsServer = new byte[] { 8, 8, 8, 8 };
                            device.ServerName = "";
                            device.ServerPort = 0;
                            device.WorkType = 0;
                            device.Password = 0;
                            device.ListenPort = 502;
                            device.Baudrate = 9600;
                            device.Databit = 8;
                            device.Parity = 0;
                            device.Stopbit = 1;
                            device.FlowControl = 0;
                            // IntervalTimeOut falls back to 5 here.
                            device.IntervalTimeOut = 5;
                            device.SerialPortWorkType = 2;
                        }
                        // The caller's password overrides both branches, as in the earlier
                        // layouts.
                        device.Password = passowrd;
                        needToSet = VCom.Windows.Common.DeviceDataParse.StructToBytes(device);
                    }
                    else if (settingData.Length == Marshal.SizeOf(typeof(ModbusGatewaySettingStruct)))
                    {
                        // The Modbus gateway layout adds master/slave and Modbus-type selectors
                        // and two timeouts, all zero in the fallback. Like Converter, it copies no
                        // AutoUploadData.
                        ModbusGatewaySettingStruct device = (ModbusGatewaySettingStruct)VCom.Windows.Common.DeviceDataParse.BytesToStruct(settingData, typeof(ModbusGatewaySettingStruct));
                        if (bArray != null)
                        {
                            TestHelper.OutputMsg("读取到默认配置，数据长度：" + (bArray.Length), true);
                            ModbusGatewaySettingStruct temp = (ModbusGatewaySettingStruct)VCom.Windows.Common.DeviceDataParse.BytesToStruct(bArray, typeof(ModbusGatewaySettingStruct));
                            device.Name = temp.Name;
                            device.AutoIPAddress = temp.AutoIPAddress;
                            device.IPAddr = temp.IPAddr;
                            device.Mask = temp.Mask;
                            device.GateWay = temp.GateWay;
                            device.DeviceId = temp.DeviceId;
                            device.DnsServer = temp.DnsServer;
                            device.ServerName = temp.ServerName;
                            device.ServerPort = temp.ServerPort;
                            device.WorkType = temp.WorkType;
                            device.Password = temp.Password;
                            device.ListenPort = temp.ListenPort;
                            device.ComMasterSlaveType = temp.ComMasterSlaveType;
                            device.ComModbusType = temp.ComModbusType;
                            device.Baudrate = temp.Baudrate;
                            device.Databit = temp.Databit;
                            device.Parity = temp.Parity;
                            device.Stopbit = temp.Stopbit;
                            device.HeaderTimeout = temp.HeaderTimeout;
                            device.SpanTimeout = temp.SpanTimeout;
                        }
                        else
                        {
                            device.Name = "";
                            device.AutoIPAddress = 0;
                            device.IPAddr = new byte[] { 10, 1, 1, 11 };
                            device.Mask = new byte[] { 255, 0, 0, 0 };
                            device.GateWay = new byte[] { 10, 1, 1, 200 };
                            device.DeviceId = 0;
                            device.DnsServer = new byte[] { 8, 8, 8, 8 };
                            device.ServerName = "";
                            device.ServerPort = 0;
                            device.WorkType = 0;
                            device.Password = 0;
                            device.ListenPort = 502;
                            device.ComMasterSlaveType = 0;
                            device.ComModbusType = 0;
                            device.Baudrate = 9600;
                            device.Databit = 8;
                            device.Parity = 0;
                            device.Stopbit = 1;
                            device.HeaderTimeout = 0;
                            device.SpanTimeout = 0;
                        }
                        device.Password = passowrd;
                        needToSet = VCom.Windows.Common.DeviceDataParse.StructToBytes(device);
                    }

                    else if (settingData.Length == Marshal.SizeOf(typeof(LoraSettingStruct)))
                    {
                        // Baudrate, Parity and ComWorkType are copied from stored defaults, but
                        // the fallback sets none of them. Without stored defaults, those three
                        // keep the device's values.
                        LoraSettingStruct device = (LoraSettingStruct)VCom.Windows.Common.DeviceDataParse.BytesToStruct(settingData, typeof(LoraSettingStruct));
                        if (bArray != null)
                        {
                            LoraSettingStruct temp = (LoraSettingStruct)VCom.Windows.Common.DeviceDataParse.BytesToStruct(bArray, typeof(LoraSettingStruct));
                            device.Name = temp.Name;
                            device.AutoIPAddress = temp.AutoIPAddress;
                            device.IPAddr = temp.IPAddr;
                            device.Mask = temp.Mask;
                            device.GateWay = temp.GateWay;
                            device.AutoUploadData = temp.AutoUploadData;
                            device.DeviceId = temp.DeviceId;
                            device.DnsServer = temp.DnsServer;
                            device.ServerName = temp.ServerName;
                            device.ServerPort = temp.ServerPort;
                            device.WorkType = temp.WorkType;
                            device.Password = temp.Password;
                            device.ListenPort = temp.ListenPort;
                            device.Baudrate = temp.Baudrate;
                            device.Parity = temp.Parity;
                            device.ComWorkType = temp.ComWorkType;
                        }
                        else
                        {
                            device.Name = "";
                            device.AutoIPAddress = 0;
                            device.IPAddr = new byte[] { 10, 1, 1, 11 };
                            device.Mask = new byte[] { 255, 0, 0, 0 };
                            device.GateWay = new byte[] { 10, 1, 1, 200 };
                            device.AutoUploadData = 0;
                            device.DeviceId = 0;
                            device.DnsServer = new byte[] { 8, 8, 8, 8 };
                            device.ServerName = "";
                            device.ServerPort = 0;
                            device.WorkType = 0;
                            device.Password = 0;
                            device.ListenPort = 502;
                        }
                        device.Password = passowrd;
                        needToSet = VCom.Windows.Common.DeviceDataParse.StructToBytes(device);
                    }
                    else if (settingData.Length == Marshal.SizeOf(typeof(DeviceCom140SettingStruct)))
                    {
                        // Baudrate, Parity, Stopbit and Databit are copied from stored defaults
                        // but not set in the fallback, so without stored defaults they stay as the
                        // device sent them.
                        DeviceCom140SettingStruct device = (DeviceCom140SettingStruct)VCom.Windows.Common.DeviceDataParse.BytesToStruct(settingData, typeof(DeviceCom140SettingStruct));
                        if (bArray != null)
                        {
                            DeviceCom140SettingStruct temp = (DeviceCom140SettingStruct)VCom.Windows.Common.DeviceDataParse.BytesToStruct(bArray, typeof(DeviceCom140SettingStruct));
                            device.Name = temp.Name;
                            device.AutoIPAddress = temp.AutoIPAddress;
                            device.IPAddr = temp.IPAddr;
                            device.Mask = temp.Mask;
                            device.GateWay = temp.GateWay;
                            device.AutoUploadData = temp.AutoUploadData;
                            device.DeviceId = temp.DeviceId;
                            device.DnsServer = temp.DnsServer;
                            device.ServerName = temp.ServerName;
                            device.ServerPort = temp.ServerPort;
                            device.WorkType = temp.WorkType;
                            device.Password = temp.Password;
                            device.ListenPort = temp.ListenPort;
                            device.Baudrate = temp.Baudrate;
                            device.Parity = temp.Parity;
                            device.Stopbit = temp.Stopbit;
                            device.Databit = temp.Databit;
                        }
                        else
                        {
                            device.Name = "";
                            device.AutoIPAddress = 0;
                            device.IPAddr = new byte[] { 10, 1, 1, 11 };
                            device.Mask = new byte[] { 255, 0, 0, 0 };
                            device.GateWay = new byte[] { 10, 1, 1, 200 };
                            device.AutoUploadData = 0;
                            device.DeviceId = 0;
                            device.DnsServer = new byte[] { 8, 8, 8, 8 };
                            device.ServerName = "";
                            device.ServerPort = 0;
                            device.WorkType = 0;
                            device.Password = 0;
                            device.ListenPort = 502;
                        }
                        device.Password = passowrd;
                        needToSet = VCom.Windows.Common.DeviceDataParse.StructToBytes(device);
                    }
                    // Reached with a non-null value only when one of the layouts matched.
                    if (needToSet != null)
                    {
                        TestHelper.OutputMsg("开始执行默认设置，数据长度：" + (needToSet.Length), true);
                        // The device is addressed by model, MAC text built from byMac and IP text
                        // built from dwIP, all taken from the search result. The call's return
                        // value becomes this method's result.
                        result = DeviceSettingManager.Single.SetNetWorkDeviceData((int)searchInfo.dwModel, VCom.Windows.Common.DeviceDataParse.BytesToMACString(searchInfo.byMac), VCom.Windows.Common.DeviceDataParse.UIntToIPString(searchInfo.dwIP), needToSet);
                    }
                }
                catch (Exception ex)
                {
                    // Any parse, marshal or send exception is logged here, result stays false, and
                    // nothing propagates to the caller.
                    TestHelper.OutputMsg("设置设备默认配置出错，原因：" + ex.Message, true);
                }
            }
            return result;
        }

        /// <summary>
        /// Public entry point for storing a model's default block. It only delegates, so the same
        /// null and failure rules apply.
        /// </summary>
        public bool SaveDefaultSetting(int modelId, byte[] settingData)
        {
            return CreateDefaultSettingFile(modelId, settingData);
        }

        /// <summary>
        /// Writes data to Config/DefaultSetting/&lt;modelId&gt;.stf, then records the mapping in
        /// the XML; for example, modelId 1234 writes 1234.stf. Returns false for null data or for
        /// any exception while writing. The result of SaveModelDefaultSettingConfig is not checked,
        /// so true is returned once the file is written, even if the XML entry was not added.
        /// </summary>
        private bool CreateDefaultSettingFile(int modelId, byte[] data)
        {
            if (data == null)
            {
                return false;
            }
            try
            {
                // The name depends only on modelId, so saving again for the same model replaces
                // the same file.
                string fileName = modelId.ToString() + ".stf";
                string filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "DefaultSetting", fileName);
                if (File.Exists(filePath))
                {
                    try
                    {
                        // A failed deletion is ignored. FileMode.Create below truncates an
                        // existing file anyway, and if the file cannot be opened, the outer catch
                        // returns false.
                        File.Delete(filePath);
                    }
                    catch { }
                }
                // FileStream does not create directories, so a missing DefaultSetting folder ends
                // in the catch and false.
                using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                {
                    using (BinaryWriter bw = new BinaryWriter(fs))
                    {
                        // Write(byte[]) writes the raw bytes with no length prefix, so the file
                        // holds exactly data and reads back byte for byte through
                        // File.ReadAllBytes.
                        bw.Write(data);
                    }
                }
                // Runs only after the using blocks have closed the stream, so the file is complete
                // before the XML points at it.
                SaveModelDefaultSettingConfig(modelId, fileName);
                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Adds or updates the entry that maps modelId to fileName in DefaultSettingFileConfig.xml,
        /// then saves it. Returns false when the XML file does not exist, since it is not created
        /// here, or when any load, edit or save exception occurs.
        /// </summary>
        private bool SaveModelDefaultSettingConfig(int modelId, string fileName)
        {
            bool result = false;
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "DefaultSetting", "DefaultSettingFileConfig.xml");
            if (File.Exists(path))
            {
                try
                {
                    XElement xEle = XElement.Load(path);
                    if (xEle != null)
                    {
                        XElement temp = null;
                        // Any child element with a matching Model attribute is updated, whatever
                        // its element name, and the first match wins; elements without Model are
                        // skipped by the null check. GetDefaultSettingInfo reads only Device
                        // elements, so a match under another name is updated here but not found
                        // there.
                        foreach (XElement element in xEle.Elements())
                        {
                            if (element.Attribute("Model") != null && element.Attribute("Model").Value == modelId.ToString())
                            {
                                temp = element;
                                break;
                            }
                        }
                        if (temp != null)
                        {
                            // For an existing entry, only File changes; its other attributes are
                            // left as they were.
                            temp.SetAttributeValue("File", fileName);
                        }
                        else
                        {
                            // New entries are appended as Device elements. Model is written from
                            // the integer, giving the same decimal text that the reader compares
                            // against.
                            temp = new XElement("Device");
                            temp.SetAttributeValue("Model", modelId);
                            temp.SetAttributeValue("File", fileName);
                            xEle.Add(temp);
                        }
                        // Saves to the same path, rewriting the whole document.
                        xEle.Save(path);
                        result = true;
                    }
                }
                catch { }
            }
            return result;
        }
    }
}
