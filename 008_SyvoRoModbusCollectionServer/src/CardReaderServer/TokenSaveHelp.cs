/*
 * Keeps a process-wide in-memory table of tokens and the time each was last used, with a sliding
 * ten-minute lifetime. GetToken makes a 32-hex-digit GUID string, AddToken records it, and
 * ExistToken validates it and refreshes its time. All table access is serialized on m_lock, and
 * stale entries are purged on a thread-pool worker once the table grows past 100 entries.
 */
using System;
using System.Collections.Generic;

namespace CardReaderServer
{
    public class TokenSaveHelp
    {
        private static readonly Dictionary<string, DateTime> m_TokenDic = new Dictionary<string, DateTime>();
        private static readonly int m_Minutes = 10;
        private static readonly object m_lock = new object();

        private static DateTime m_CleanTime = DateTime.Now;
        private static bool m_IsClean = false;

        public static void AddToken(string token)
        {

            lock (m_lock)
            {
                // Adding a token that is already present keeps its old timestamp rather than
                // refreshing it.
                if (!m_TokenDic.ContainsKey(token))
                {
                    m_TokenDic.Add(token, DateTime.Now);
                }

                // CleanToken is called while the lock is held, but the purge it queues takes the
                // same lock, so the purge cannot start until AddToken returns.
                if (m_TokenDic.Count > 100)
                {
                    CleanToken();
                }
            }

        }

        public static bool ExistToken(string token)
        {
            bool rv = false;
            DateTime time = DateTime.Now;
            lock (m_lock)
            {
                if (m_TokenDic.ContainsKey(token))
                {

                    time = m_TokenDic[token];

                    var totalMinutes = DateTime.Now - time;

                    // Each successful check resets the timestamp, so a token in regular use never
                    // expires; a token older than ten minutes is rejected here but is only removed
                    // by the purge.
                    if (Math.Abs(totalMinutes.TotalMinutes) < m_Minutes)
                    {
                        rv = true;
                        m_TokenDic[token] = DateTime.Now;
                    }
                }
            }
            return rv;
        }

        public static string GetToken()
        {
            return Guid.NewGuid().ToString("N");

        }

        private static void CleanToken()
        {
            if (m_IsClean)
            {
                return;
            }

            // For example, if the last purge ran at 09:00 and the count passes 100 at 09:05, no
            // purge runs until 09:10; m_CleanTime starts when the type is initialized, so there is
            // no purge in the first ten minutes.
            if (Math.Abs((DateTime.Now - m_CleanTime).TotalMinutes) < m_Minutes)
            {
                return;
            }
            m_CleanTime = DateTime.Now;
            m_IsClean = true;
            System.Threading.ThreadPool.QueueUserWorkItem(obj =>
            {
             
                List<string> clearList = new List<string>();
                lock (m_lock)
                {
                    foreach (var item in m_TokenDic)
                    {
                        var totalMinutes = DateTime.Now - item.Value;

                        if (Math.Abs(totalMinutes.TotalMinutes) > m_Minutes)
                        {
                            clearList.Add(item.Key);
                        }
                    }

                    foreach (var item in clearList)
                    {
                        m_TokenDic.Remove(item);
                    }  
                }
                // Cleared only after the purge finishes, so at most one purge is queued at a time.
                m_IsClean = false;
            }, null);
        }
    }
}
