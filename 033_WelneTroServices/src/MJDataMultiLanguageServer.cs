/*
 * Builds, once per process, a lookup from BrushCardResult codes to their display text. The
 * instance is created lazily, by the nested class's static constructor, the first time Singleton
 * is read.
 */
namespace WelneTro.Services
{
    using System;
    using System.Collections.Generic;
    using WelneTro.UiObject;
    using WelneTro.Utility.MultiLanguage;

    //U9多语言表服务
    public class MJDataMultiLanguageServer
    {
        private const int BrushCardResult_MIn_Index = 0xF000;

        private Dictionary<int, string> m_UiBrushCardResultCollecton = new Dictionary<int, string>();

        private MJDataMultiLanguageServer()
        {
            LoadData();
        }

        public static MJDataMultiLanguageServer Singleton
        {
            get
            {
                return Nested.instance;
            }
        }

        public Dictionary<int, string> UiBrushCardResultCollection
        {
            get
            {
                return m_UiBrushCardResultCollecton;
            }
        }

        private void LoadData()
        {
            //状态表
            Array results = Enum.GetValues(typeof(BrushCardResult));
            uint indexMask = 0x0FFFFFFF;
            foreach (object result in results)
            {
                // The mask keeps the low 28 bits as the key, so a value of 0x1000F001 is stored
                // under 0xF001. Two enum values that differ only in the top four bits would
                // collide and make Add throw.
                uint index = (uint)((int)result & indexMask);
                string strName = Services.GetText((BrushCardResult)result);
                m_UiBrushCardResultCollecton.Add((int)index, strName);
            }
        }

        private class Nested
        {
            internal static readonly MJDataMultiLanguageServer instance;

            static Nested()
            {
                instance = new MJDataMultiLanguageServer();
            }
        }
    }
}
