// Stand-in for the maker's VCom.Windows library (outside code that can't be had):
// the data-type enums of its VCom.Windows.Common namespace, as the device-point and setting callers use them.
namespace VCom.Windows.Common
{
    /// <summary>How a device field or a Modbus point value is laid out in bytes.</summary>
    public enum FieldType
    {
        One = 0,
        TwoChar,
        TwoSignedChar,
        FourChar,
        FourSignedChar,
        EightChar,
        EightSignedChar,
        Bool,
        ByteBuffer,
        Double,
        Float,
        IPAddress,
        String,
        Unicode,
        Quaternary,
        Byte,
        AI_INT,
        字符串型 = String,
    }

    /// <summary>Register and byte order of a multi-register value.</summary>
    /// Word (= Float_InvertByte_InvertWord) swaps the two bytes of each register; BWord
    /// (= Float_NoChange_InvertWord) reverses the whole span; the callers do the swapping.
    public enum DataConversionType
    {
        高位寄存器在前 = 0,
        低位寄存器在前 = 1,
        高位字节在前 = 2,
        低位字节在前 = 3,
        ConversionMode_Word = 低位字节在前,
        ConversionMode_BWord = 低位寄存器在前,
        Float_InvertByte_InvertWord = ConversionMode_Word,
        Float_NoChange_InvertWord = ConversionMode_BWord,
    }

    /// <summary>Kind of a device point.</summary>
    public enum PointType
    {
        开关量点 = 1,
        模拟量点,
        数值量点,
        浮点量点,
        时间量点,
        状态量点,
        字符量点,
        二进制量点,
        卡号点,
    }

    /// <summary>Whether a device point is an output.</summary>
    public enum Direction
    {
        输出 = 1,
    }
}
