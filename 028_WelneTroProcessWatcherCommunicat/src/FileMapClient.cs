/*
 * Reads a fixed-size block of bytes from a named memory-mapped file that another process creates,
 * such as FileMapServer using the same name and length. Init records the name and length, then a
 * thread-pool task runs Connect, which retries OpenExisting every 200 ms until a view opens or
 * Dispose sets m_IsDisposed. Read decodes the block as UTF-8 and ReadByte returns it raw. Until a
 * view exists, they return an empty string or a zero-filled array. Dispose stops the retry loop
 * and releases the view and the map.
 */
using System;
using System.IO.MemoryMappedFiles;
using System.Threading;
namespace WelneTro.ProcessWatcher.Communication
{
    /// <summary>
    /// 内存映射文件客户端
    /// </summary>
    public class FileMapClient : IDisposable
    {
        string m_filename="";
        /// <summary>
        /// Number of bytes that are mapped and read each time. Init overwrites it, and the view
        /// covers offsets 0 up to this value.
        /// </summary>
        int m_datalenth = 100;

        MemoryMappedFile m_clientMap = null;
        MemoryMappedViewAccessor m_clientRead = null;
        bool m_IsDisposed = false;

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init(string name, int lenth)
        {
            m_filename = name;
            m_datalenth = lenth;
            // Opening runs off the calling thread, so Init returns before the view exists, and
            // Read can return an empty string until Connect succeeds.
            ThreadPool.QueueUserWorkItem(obj =>
            {
                Connect();
            });
        }

        /// <summary>
        /// 连接
        /// </summary>
        private void Connect()
        {
            while (!m_IsDisposed)
            {
                try
                {
                    // OpenExisting throws while no process has created a mapping under this name,
                    // which sends control to the retry branch.
                    m_clientMap = MemoryMappedFile.OpenExisting(m_filename);
                    m_clientRead = m_clientMap.CreateViewAccessor(0, m_datalenth);
                    return;
                }
                catch (Exception ex)
                {
                    // Close clears any half-opened map so the next attempt starts from null
                    // fields.
                    Close();
                    TestHelper.OutputMsg(ex.ToString(), true);
                    Thread.Sleep(200);
                }
            }
        }

        /// <summary>
        /// 关闭
        /// </summary>
        private void Close()
        {
            try
            {
                if (m_clientRead != null)
                {
                    m_clientRead.Dispose();
                    m_clientRead = null;
                }
                if (m_clientMap != null)
                {
                    m_clientMap.Dispose();
                    m_clientMap = null;
                }
            }
            catch (Exception ex)
            {
                TestHelper.OutputMsg(ex.ToString(), true);
            }

        }

        /// <summary>
        /// 读取
        /// </summary>
        /// <returns></returns>
        public String Read()
        {
            String str = "";
            try
            {
                if (m_clientRead != null)
                {
                    var bytes = new byte[m_datalenth];
                    m_clientRead.ReadArray(0, bytes, 0, m_datalenth);
                    str = System.Text.Encoding.UTF8.GetString(bytes);
                }
            }
            catch (Exception ex)
            {
                TestHelper.OutputMsg(ex.ToString(), true);
                // A failed read queues another Connect on the thread pool, and the caller still
                // gets the empty or partly filled result.
                ThreadPool.QueueUserWorkItem(obj =>
                {
                    Connect();
                });
            }
            return str;
        }

        public byte[] ReadByte()
        {
            byte[] bytes = new byte[m_datalenth];
            try
            {
                if (m_clientRead != null)
                {
 
                    m_clientRead.ReadArray(0, bytes, 0, m_datalenth);   
                }
            }
            catch (Exception ex)
            {
                TestHelper.OutputMsg(ex.ToString(), true);
                ThreadPool.QueueUserWorkItem(obj =>
                {
                    Connect();
                });
            }
            return bytes;
        }

        /// <summary>
        /// 释放
        /// </summary>
        public void Dispose()
        {
            m_IsDisposed = true;
            Close();
        }
    }
}
