/*
 * Creates or opens a named memory-mapped block of fixed size and writes strings or raw bytes at
 * its start, for a reading process such as FileMapClient. Init records the name and length and
 * hands Connect to the thread pool. Connect retries CreateOrOpen every 200 ms until a view is
 * ready or Dispose sets m_IsDisposed. Write and WriteByte do nothing while no view exists, and a
 * failing write queues another Connect. Dispose stops the retrying and releases the view and then
 * the map.
 */
using System;
using System.IO.MemoryMappedFiles;
using System.Threading;

namespace WelneTro.ProcessWatcher.Communication
{
    /// <summary>
    /// 内存映射文件服务器端
    /// </summary>
    public class FileMapServer : IDisposable
    {
        //内存映像文件 
        MemoryMappedFile m_serverMap = null;
        //内存映射文件的访问器
        MemoryMappedViewAccessor m_servreWrite = null;
        //对象是否释放
        bool m_IsDisposed = false;

        string m_filename = "";
        /// <summary>
        /// Capacity of the mapping and length of the view, in bytes. Init sets it.
        /// </summary>
        int m_datalenth = 100;

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init(string name, int lenth)
        {
            m_filename = name;
            m_datalenth = lenth;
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
                    // CreateOrOpen reuses a mapping that already exists under this name instead of
                    // failing, and creates one otherwise.
                    m_serverMap = MemoryMappedFile.CreateOrOpen(m_filename, m_datalenth, MemoryMappedFileAccess.ReadWrite);
                    m_servreWrite = m_serverMap.CreateViewAccessor(0, m_datalenth);
                    return;
                }
                catch (Exception ex)
                {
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
                if (m_servreWrite != null)
                {
                    m_servreWrite.Dispose();
                    m_servreWrite = null;
                }
                if (m_serverMap != null)
                {
                    m_serverMap.Dispose();
                    m_serverMap = null;
                }

            }
            catch (Exception ex)
            {
                TestHelper.OutputMsg(ex.ToString(), true);
            }
        }

        /// <summary>
        /// 写入文件
        /// </summary>
        /// <param name="str"></param>
        public void Write(String str)
        {
            try
            {
                if ((str != null) && (m_servreWrite != null))
                {
                    var bytes = System.Text.Encoding.UTF8.GetBytes(str);
                    // Only bytes.Length bytes are written from offset 0, so bytes beyond them keep
                    // what an earlier, longer write left. Text whose UTF-8 form exceeds
                    // m_datalenth makes WriteArray throw and ends in the catch below.
                    m_servreWrite.WriteArray(0, bytes, 0, bytes.Length);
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
        }
        public void WriteByte(byte[] data)
        {
            try
            {
                if ((m_servreWrite != null) && (data != null))
                {
                    // Same layout as Write: the raw bytes go at offset 0, with no length prefix.
                    m_servreWrite.WriteArray(0, data, 0, data.Length);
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
        }

        /// <summary>
        /// 释放对象
        /// </summary>
        public void Dispose()
        {
            m_IsDisposed = true;
            Close();
        }
    }
}
