/*
 * Converts between numeric codes and name strings in both directions through two static
 * dictionaries filled once in the static constructor. The code-to-name table is written out by
 * hand, and the name-to-code table is derived from it. Unknown input in either direction falls
 * back to code 57 and its name 其他, so both lookups agree on the fallback.
 */
using System.Collections.Generic;

namespace WelneTro
{
    /// <summary>
    /// 国家代码转换服务
    /// </summary>
    public static class NationConvertService
    {
        /// <summary>
        /// Code-to-name table, with keys 1 through 58.
        /// </summary>
        private static Dictionary<int, string> s_nationCodeNameDic = null;
        /// <summary>
        /// Reverse table derived from s_nationCodeNameDic, so it must be built after that table.
        /// </summary>
        private static Dictionary<string, int> s_nationNameCodeDic = null;

        static NationConvertService()
        {
            s_nationCodeNameDic = new Dictionary<int, string>
            {
                { 1,  "汉族"    },
                { 2,  "蒙古族"  },
                { 3,  "回族"    },
                { 4,  "藏族"    },
                { 5,  "维吾尔族"},
                { 6,  "苗族"    },
                { 7,  "彝族"    },
                { 8,  "壮族"    },
                { 9,  "布依族"  },
                { 10, "朝鲜族"  },
                { 11, "满族"    },
                { 12, "侗族"    },
                { 13, "瑶族"    },
                { 14, "白族"    },
                { 15, "土家族"  },
                { 16, "哈尼族"  },
                { 17, "哈萨克族"},
                { 18, "傣族"    },
                { 19, "黎族"    },
                { 20, "傈僳族"  },
                { 21, "佤族"    },
                { 22, "畲族"    },
                { 23, "高山族"  },
                { 24, "拉祜族"  },
                { 25, "水族"    },
                { 26, "东乡族"  },
                { 27, "纳西族"  },
                { 28, "景颇族"  },
                { 29, "柯尔克孜"},
                { 30, "土族"    },
                { 31, "达斡尔族"},
                { 32, "仫佬族"  },
                { 33, "羌族"    },
                { 34, "布朗族"  },
                { 35, "撒拉族"  },
                { 36, "毛南族"  },
                { 37, "仡佬族"  },
                { 38, "锡伯族"  },
                { 39, "阿昌族"  },
                { 40, "普米族"  },
                { 41, "塔吉克族"},
                { 42, "怒族"    },
                { 43, "乌孜别克族"},
                { 44, "俄罗斯族"},
                { 45, "鄂温克族"},
                { 46, "德昂族"  },
                { 47, "保安族"  },
                { 48, "裕固族"  },
                { 49, "京族"    },
                { 50, "塔塔尔族"},
                { 51, "独龙族"  },
                { 52, "鄂伦春族"},
                { 53, "赫哲族"  },
                { 54, "门巴族"  },
                { 55, "珞巴族"  },
                { 56, "基诺族"  },
                { 57, "其他"    },
                { 58, "外国血统"}
            };

            s_nationNameCodeDic = new Dictionary<string, int>();
            // If two codes shared a name, the one enumerated first would win instead of Add
            // throwing; all 58 names here are distinct.
            foreach (var pair in s_nationCodeNameDic)
            {
                if (!s_nationNameCodeDic.ContainsKey(pair.Value))
                {
                    s_nationNameCodeDic.Add(pair.Value, pair.Key);
                }
            }
        }

        /// <summary>
        /// 通过国家代码获取国家名
        /// </summary>
        /// <param name="nationCode"></param>
        /// <returns></returns>
        public static string NationNameFromCode(int nationCode)
        {
            string nationName = null;
            if (!s_nationCodeNameDic.TryGetValue(nationCode, out nationName))
            {
                // Unknown codes such as 0 or 59 return 其他, the name stored for code 57.
                nationName = "其他";
            }
            return nationName;
        }
        /// <summary>
        /// 通过国家名获取国家代码
        /// </summary>
        /// <param name="nationName"></param>
        /// <returns></returns>
        public static int NationCodeFromName(string nationName)
        {
            int nationCode;
            // A null name makes TryGetValue throw ArgumentNullException. An unknown name returns
            // 57, whose name is 其他, so converting any unknown name to a code and back gives 其他.
            if (!s_nationNameCodeDic.TryGetValue(nationName, out nationCode))
            {
                nationCode = 57;
            }
            return nationCode;
        }
    }
}
