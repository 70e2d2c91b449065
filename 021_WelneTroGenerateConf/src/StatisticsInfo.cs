/*
 * Describes one row of the register statistics and holds two helpers for building rows. AddCmd
 * collects an inclusive address range for each command, and UnionAdd merges a command's ranges in
 * place. UnionAdd compares only neighbours, so it merges fully on a list sorted with
 * KeyValueComarer.
 */
using System.Collections.Generic;

namespace WelneTro.GenerateConf
{
    /// <summary>
    /// 统计信息：一条命令所用的一段寄存器区间（统计表格的一行）
    /// </summary>
    public class StatisticsInfo
    {
        /// <summary>
        /// 序号
        /// </summary>
        public int No { get; set; }

        /// <summary>
        /// 命令
        /// </summary>
        public int CMD { get; set; }

        /// <summary>
        /// 起始地址
        /// </summary>
        public string RegAddBegin { get; set; }

        /// <summary>
        /// 结束地址
        /// </summary>
        public string RegAddEnd { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public int RegNum { get; set; }

        /// <summary>
        /// 添加
        /// </summary>
        public static void AddCmd(Dictionary<int, List<KeyValuePair<int, int>>> dic, int cmd, int add, int num)
        {
            // A command of 0 or less means the point uses no command, so nothing is recorded.
            if (cmd <= 0)
            {
                return;
            }
            List<KeyValuePair<int, int>> tt;
            if (dic.ContainsKey(cmd))
            {
                tt = dic[cmd];
            }
            else
            {
                tt = new List<KeyValuePair<int, int>>();
                dic.Add(cmd, tt);
            }
            // The end is inclusive: address 100 with count 4 gives (100,103).
            tt.Add(new KeyValuePair<int, int>(add, add + num - 1));
        }

        public static void UnionAdd(List<KeyValuePair<int, int>> list)
        {
            for (int i = 1; i < list.Count; i++)
            {
                KeyValuePair<int, int> old = list[i - 1];
                KeyValuePair<int, int> now = list[i];
                // A range inside its predecessor is dropped: (10,20), (12,15) becomes (10,20).
                if (now.Key >= old.Key && now.Value <= old.Value)
                {
                    list.RemoveAt(i);
                    i--;
                }

                // Touching ranges merge: (10,20), (21,30) becomes (10,30). Overlapping ranges that
                // are not nested, such as (10,20), (15,25), are left as they are.
                if (now.Key == old.Value + 1)
                {
                    list.RemoveAt(i - 1);
                    list.RemoveAt(i - 1);
                    list.Insert(i - 1, new KeyValuePair<int, int>(old.Key, now.Value));
                    // Stepping back makes the merged range the predecessor of the next one, so
                    // (10,20), (21,30), (31,40) ends as (10,40).
                    i--;
                }
            }
        }
    }
}
