/*
 * Sorts (start, end) register ranges for merging. For example, (10,20), (10,15), (5,8) become
 * (5,8), (10,20), (10,15).
 */
using System.Collections.Generic;

namespace WelneTro.GenerateConf
{
    /// <summary>
    /// 寄存器区间排序规则：起始地址由小到大，起始地址相同时结束地址由大到小，
    /// 使被包含的区间排在包含它的区间之后
    /// </summary>
    public class KeyValueComarer : IComparer<KeyValuePair<int, int>>
    {
        public int Compare(KeyValuePair<int, int> x, KeyValuePair<int, int> y)
        {
            if (x.Key != y.Key)
            {
                return x.Key.CompareTo(y.Key);
            }
            return y.Value.CompareTo(x.Value);
        }
    }
}
