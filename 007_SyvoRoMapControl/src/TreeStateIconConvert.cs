/*
 * Maps a tree state value to the client tree's icon state for classes derived from class ID 61.
 * States 0 to 3 and 5 give 0, state 4 gives 1, 1000 gives 3 and 1001 gives 4. Any other state, or
 * any other class, gives -1.
 */
using WelneTro.UiObject;

namespace SyvoRo.MapControl
{
    /// <summary>
    /// 树状态图片转换工具
    /// 将树的状态值对应成客户端tree的状态值
    /// </summary>
    public class TreeStateIconConvert
    {
        private static TreeStateIconConvert s_TreeStateIconConvert;

        private TreeStateIconConvert()
        {
        }
        /// <summary>
        /// 得到单例
        /// </summary>
        public static TreeStateIconConvert GetSingleObject()
        {
            // A new instance is created and stored on every call.
            s_TreeStateIconConvert = new TreeStateIconConvert();
            return s_TreeStateIconConvert;
        }

        public int GetValue(UiClassID classid, int state)
        {
            if (UiNameObject.IsDerivedFrom(classid, (UiClassID)61))
            {
               
                switch (state)
                {
                    case 0:
                    case 1:
                    case 2:
                    case 3:
                    case 5:
                        return 0;

                    case 4:
                        return 1;

                    case 1000:
                        return 3;

                    case 1001:
                        return 4;


                    default:
                        break;
                }
            }

            return -1;
        }
    }
}
