/*
 * Bootstraps a child process started by the parent-side manager: when launched with command-line
 * arguments it reads a listen port, an idle close time and a random-port flag. It then asks the
 * subclass, through InitProcessMessage, for a message manager and starts it listening. If
 * listening fails it logs and shuts the application down. If it succeeds with a random port, it
 * writes the bound port to an XML file next to the executable, which
 * BaseWorkStationMessageManage.LoadProgramListenPort reads back.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Xml.Linq;

namespace WelneTro.BaseProcessIsolationManage
{
    public class BaseProcessApplication : Application
    {
        BaseProcessMessageManage m_ProcessMessage;


        /// <summary>
        /// Subclasses override this to supply their manager; the base returns null, so OnStartup's
        /// StartListen call throws and the catch swallows it, leaving nothing listening.
        /// </summary>
        public virtual BaseProcessMessageManage InitProcessMessage()
        {
            return null;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                // Argument order matches the string built by
                // BaseWorkStationMessageManage.InitProcess, for example "22000 30 True". With no
                // arguments nothing listens and startup continues normally.
                if (e.Args.Length > 0)
                {
                    int realPort = Convert.ToInt32(e.Args[0]);

                    int closeTime = 30;
                    bool isRandomPort = false;

                    if (e.Args.Length > 1)
                    {
                        // On a parse failure TryParse sets closeTime to 0, not 30, so with no
                        // client connected the idle timer shuts the process down at its first
                        // 2-second tick.
                        int.TryParse(e.Args[1], out closeTime);
                    }

                    if (e.Args.Length > 2)
                    {
                        // bool.TryParse accepts "True" or "False" in any case, which matches what
                        // bool.ToString produces on the launching side.
                        if (!bool.TryParse(e.Args[2], out isRandomPort))
                            isRandomPort = false;
                    }

                    m_ProcessMessage = InitProcessMessage();
                    // realPort is passed by ref; on success it holds the port actually bound,
                    // which can be higher than the requested one when isRandomPort is true.
                    bool isSuccess = m_ProcessMessage.StartListen(ref realPort, closeTime, isRandomPort);
                    if (!isSuccess)
                    {
                        TestHelper.OutputMsg("TTS监听失败，端口号：" + realPort, true);
                        System.Windows.Application.Current.Shutdown();
                    }
                    else
                    {
                        if (isRandomPort)
                        {
                            TestHelper.OutputMsg("TTS监听成功，端口号：" + realPort, true);
                            // Only random ports are saved, because with a fixed port the launcher
                            // already knows where to connect.
                            SaveListenPort(realPort);
                        }
                    }
                }
            }
            catch
            {
               
            }

            base.OnStartup(e);
        }

        /// <summary>
        /// Builds &lt;exe folder&gt;\Config\&lt;exe name without extension&gt;.xml, so
        /// C:\App\Worker.exe with port 22005 yields C:\App\Config\Worker.xml containing
        /// &lt;Config&gt;&lt;Port&gt;22005&lt;/Port&gt;&lt;/Config&gt;.
        /// </summary>
        private void SaveListenPort(int port)
        {
            try
            {
                string filePath = System.Windows.Forms.Application.ExecutablePath;

                System.IO.FileInfo pathInfo = new System.IO.FileInfo(filePath);
                string path = pathInfo.DirectoryName;
                string fileName = pathInfo.Name;

                if (fileName.LastIndexOf('.') >= 0)
                {
                    fileName = fileName.Remove(fileName.LastIndexOf('.'));
                }

                fileName += ".xml";

               
                string fileFullName = System.IO.Path.Combine(path,"Config", fileName);
                XDocument doc = new XDocument();
                XElement configXElement = new XElement("Config");
                doc.Add(configXElement);
                XElement port1XElement = new XElement("Port");
                port1XElement.Value = port.ToString();
                configXElement.Add(port1XElement);
                {
                    try
                    {
                        if (System.IO.File.Exists(fileFullName))
                        {
                            // Attributes are reset to Normal so that a read-only file can still be
                            // deleted; a failed delete is only logged, and Save is still
                            // attempted.
                            System.IO.File.SetAttributes(fileFullName, System.IO.FileAttributes.Normal);
                            System.IO.File.Delete(fileFullName);
                        }
                    }
                    catch (Exception ex)
                    {
                        TestHelper.OutputMsg("删除监听端口配置文件出错，原因：" + ex.Message, true);
                    }

                }

               

                // XDocument.Save does not create the Config folder; if the folder is absent it
                // throws, and the outer catch logs the error.
                doc.Save(fileFullName);
            }
            catch(Exception ex)
            {
                TestHelper.OutputMsg("将监听端口写入配置文件出错，原因：" + ex.Message, true);
            }
        }

        
    }
}
