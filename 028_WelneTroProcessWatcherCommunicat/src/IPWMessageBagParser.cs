using System.Collections.Generic;
using System.IO;

namespace WelneTro.ProcessWatcher.Communication
{
    /// <summary>
    /// PW的包解析器
    /// </summary>
    public interface IPWMessageBagParser
    {
        /// <summary>
        /// 本解析器能解析的PW协议包编号
        /// </summary>
        int[] PWMessageIDs { get; }

        /// <summary>
        /// 根据pwMessageBagData数据列表的内容来生成字节流
        /// </summary>
        /// <param name="pwMessageBagData">消息包的数据列表</param>
        /// <param name="stream">字节流对象</param>
        void BodyToBytes(Stream stream, List<object> pwMessageBagData);

        /// <summary>
        /// 解析PWMessageBag,各个继承类负责解析实际的数据
        /// </summary>
        /// <param name="offSet">当前的位置</param>
        /// <param name="bodyByteArray">包体的数据字节数组</param>
        void ParseBody(List<object> pwMessageBagData, byte[] bodyByteArray, ref int offSet);
    }
}
