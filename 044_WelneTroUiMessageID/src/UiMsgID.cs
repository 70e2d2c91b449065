/*
 * Holds the integer identifiers of request and response messages as compile-time constants, with
 * no logic of its own. Each value packs a group in its upper 16 bits and a message number in its
 * lower 16 bits. Groups come in pairs: an even request group and the odd response group directly
 * above it, so a reply id equals its request id plus 0x00010000. Each group opens with a SUB_MSG_
 * base whose low 16 bits are zero. That base is followed by MSG_ constants whose names spell their
 * own hex value. Callers compare, switch on or compute with these values, and no value depends on
 * the order in which the constants are declared.
 */
namespace WelneTro.UiMessageID
{
    /// <summary>
    /// Members are reached only through the type name, as UiMsgID.MSG_0x00020001. C# rejects
    /// reading a const through an instance, so creating one with new gains nothing, even though it
    /// compiles because the class is not static. Because the members are public const, the compiler
    /// copies their values into every assembly that uses them. If a value here changes, those
    /// assemblies keep the old number until they are rebuilt.
    /// </summary>
    public class UiMsgID
    {
        #region 4.1.2.1. 主机接收的数据帧

        #region 001：基础信息，SerialNumber：0x00000000｜0x0000FFFF
        /// <summary>
        /// Group base for group 0x0000, equal to 0, which is also the default of any int. An id
        /// field that was never assigned therefore compares equal to this constant, and code cannot
        /// tell the two apart from the value alone. Clearing the low 16 bits of any request in this
        /// group, such as 0x0000000C, yields this value.
        /// </summary>
        public const int SUB_MSG_OBJECT_REQUEST = (0x00000000);
        /// <summary>
        /// Response base for group 0x0000: the request base with bit 16 set, 0x00000000 |
        /// 0x00010000 = 0x00010000. It is the value every reply id in this region reduces to once
        /// its low 16 bits are cleared, for example 0x0001000B becomes 0x00010000.
        /// </summary>
        public const int SUB_MSG_OBJECT_RESPONSE = (0x00010000);
        /// <summary>
        /// First request/reply pair: number 0x0001 in group 0x0000, with the same number in group
        /// 0x0001 on the next line. Pairs are matched by the low 16 bits. So 0x00000001 +
        /// 0x00010000 = 0x00010001 finds the reply, and the reply minus 0x00010000 finds the
        /// request again.
        /// </summary>
        public const int MSG_0x00000001 = (0x00000001);
        /// <summary>
        /// Because these are constants they can serve as case labels. C# rejects two case labels
        /// with the same value, so a switch listing these ids would catch an accidental duplicate
        /// value at compile time.
        /// </summary>
        public const int MSG_0x00010001 = (0x00010001);
        public const int MSG_0x00000002 = (0x00000002);
        public const int MSG_0x00010002 = (0x00010002);
        public const int MSG_0x00000003 = (0x00000003);
        public const int MSG_0x00010003 = (0x00010003);
        public const int MSG_0x00000004 = (0x00000004);
        public const int MSG_0x00010004 = (0x00010004);
        public const int MSG_0x00000005 = (0x00000005);
        public const int MSG_0x00010005 = (0x00010005);
        public const int MSG_0x00000006 = (0x00000006);
        public const int MSG_0x00010006 = (0x00010006);
        public const int MSG_0x00000007 = (0x00000007);
        public const int MSG_0x00010007 = (0x00010007);
        public const int MSG_0x00000008 = (0x00000008);
        public const int MSG_0x00010008 = (0x00010008);
        public const int MSG_0x00000009 = (0x00000009);
        public const int MSG_0x00010009 = (0x00010009);
        public const int MSG_0x0000000A = (0x0000000A);
        public const int MSG_0x0001000A = (0x0001000A);
        public const int MSG_0x0000000B = (0x0000000B);
        public const int MSG_0x0001000B = (0x0001000B);
        public const int MSG_0x0000000C = (0x0000000C);
        public const int MSG_0x0001000C = (0x0001000C);
        public const int MSG_0x0000000D = (0x0000000D);
        public const int MSG_0x0001000D = (0x0001000D);
        public const int MSG_0x0000000E = (0x0000000E);
        public const int MSG_0x0001000E = (0x0001000E);
        public const int MSG_0x0000000F = (0x0000000F);
        public const int MSG_0x0001000F = (0x0001000F);
        public const int MSG_0x00000010 = (0x00000010);
        public const int MSG_0x00010010 = (0x00010010);
        public const int MSG_0x00000011 = (0x00000011);
        public const int MSG_0x00010011 = (0x00010011);
        public const int MSG_0x00000012 = (0x00000012);
        public const int MSG_0x00010012 = (0x00010012);
        public const int MSG_0x00000013 = (0x00000013);
        public const int MSG_0x00010013 = (0x00010013);
        public const int MSG_0x00000014 = (0x00000014);
        public const int MSG_0x00010014 = (0x00010014);
        public const int MSG_0x00000015 = (0x00000015);
        public const int MSG_0x00010015 = (0x00010015);
        public const int MSG_0x00000016 = (0x00000016);
        public const int MSG_0x00010016 = (0x00010016);
        public const int MSG_0x00000017 = (0x00000017);
        public const int MSG_0x00010017 = (0x00010017);
        public const int MSG_0x00000018 = (0x00000018);
        public const int MSG_0x00010018 = (0x00010018);
        public const int MSG_0x00000019 = (0x00000019);
        public const int MSG_0x00010019 = (0x00010019);
        public const int MSG_0x0000001A = (0x0000001A);
        public const int MSG_0x0001001A = (0x0001001A);
        public const int MSG_0x0000001B = (0x0000001B);
        public const int MSG_0x0001001B = (0x0001001B);
        public const int MSG_0x0000001C = (0x0000001C);
        public const int MSG_0x0001001C = (0x0001001C);
        /// <summary>
        /// Numbers from 0xF001 up form a separate block inside the 16-bit number field. To the code
        /// they are ordinary values, matched the same way as 0x0001 to 0x001C, and 0x0000F001 pairs
        /// with 0x0001F001 on the next line.
        /// </summary>
        public const int MSG_0x0000F001 = (0x0000F001);
        public const int MSG_0x0001F001 = (0x0001F001);
        public const int MSG_0x0000F002 = (0x0000F002);
        public const int MSG_0x0001F002 = (0x0001F002);
        public const int MSG_0x0000F003 = (0x0000F003);
        public const int MSG_0x0001F003 = (0x0001F003);
        public const int MSG_0x0000F004 = (0x0000F004);
        public const int MSG_0x0001F004 = (0x0001F004);
        public const int MSG_0x0000F005 = (0x0000F005);
        public const int MSG_0x0001F005 = (0x0001F005);
        public const int MSG_0x0000F006 = (0x0000F006);
        public const int MSG_0x0001F006 = (0x0001F006);
        /// <summary>
        /// From 0xF007 on, this group declares requests with no reply constant beside them. Adding
        /// the group step to 0x0000F007 gives 0x0001F007, which no member of this class holds. The
        /// existing 0x00010007 carries number 0x0007, not 0xF007, so it is not this request's
        /// reply.
        /// </summary>
        public const int MSG_0x0000F007 = (0x0000F007);
        public const int MSG_0x0000F008 = (0x0000F008);
        public const int MSG_0x0000F009 = (0x0000F009);
        public const int MSG_0x0000F00A = (0x0000F00A);
        /// <summary>
        /// 0xFFFF is the largest number the 16-bit field can hold, so this id still lies in group
        /// 0x0000. One more would carry into the group field: 0x0000FFFF + 1 = 0x00010000, which
        /// equals SUB_MSG_OBJECT_RESPONSE. Any arithmetic on message numbers must therefore stay
        /// within 0x0000 to 0xFFFF.
        /// </summary>
        public const int MSG_0x0000FFFF = (0x0000FFFF);
        #endregion

        #region 002：设备相关，SerialNumber：0x00020000｜0x0002F005
        /// <summary>
        /// Device group: requests use upper half 0x0002 and replies 0x0003. The group number is
        /// even, so bit 16 is clear in each request id here. As a result, OR-ing in 0x00010000
        /// gives the same result as adding it.
        /// </summary>
        public const int SUB_MSG_DEVICEABOUT_REQUEST = (0x00020000);
        /// <summary>
        /// The response base sits one group above the request base: 0x00020000 + 0x00010000 =
        /// 0x00030000. Clearing the low 16 bits of a reply such as 0x00030014 leads back to this
        /// value.
        /// </summary>
        public const int SUB_MSG_DEVICEABOUT_RESPONSE = (0x00030000);
        public const int MSG_0x00020001 = (0x00020001);
        public const int MSG_0x00030001 = (0x00030001);
        public const int MSG_0x00020002 = (0x00020002);
        public const int MSG_0x00030002 = (0x00030002);
        public const int MSG_0x00020003 = (0x00020003);
        public const int MSG_0x00030003 = (0x00030003);
        public const int MSG_0x00020004 = (0x00020004);
        public const int MSG_0x00030004 = (0x00030004);
        public const int MSG_0x00020005 = (0x00020005);
        public const int MSG_0x00030005 = (0x00030005);
        public const int MSG_0x00020006 = (0x00020006);
        public const int MSG_0x00030006 = (0x00030006);
        public const int MSG_0x00020007 = (0x00020007);
        public const int MSG_0x00030007 = (0x00030007);
        public const int MSG_0x00020008 = (0x00020008);
        public const int MSG_0x00030008 = (0x00030008);
        public const int MSG_0x00020009 = (0x00020009);
        public const int MSG_0x00030009 = (0x00030009);
        public const int MSG_0x0002000A = (0x0002000A);
        public const int MSG_0x0003000A = (0x0003000A);
        public const int MSG_0x0002000B = (0x0002000B);
        public const int MSG_0x0003000B = (0x0003000B);
        public const int MSG_0x0002000C = (0x0002000C);
        public const int MSG_0x0003000C = (0x0003000C);
        public const int MSG_0x0002000D = (0x0002000D);
        public const int MSG_0x0003000D = (0x0003000D);
        public const int MSG_0x0002000E = (0x0002000E);
        public const int MSG_0x0003000E = (0x0003000E);
        public const int MSG_0x0002000F = (0x0002000F);
        public const int MSG_0x0003000F = (0x0003000F);
        public const int MSG_0x00020011 = (0x00020011);
        public const int MSG_0x00030011 = (0x00030011);
        public const int MSG_0x00020012 = (0x00020012);
        public const int MSG_0x00030012 = (0x00030012);
        public const int MSG_0x00020013 = (0x00020013);
        public const int MSG_0x00030013 = (0x00030013);
        public const int MSG_0x00020014 = (0x00020014);
        public const int MSG_0x00030014 = (0x00030014);
        public const int MSG_0x00020015 = (0x00020015);
        public const int MSG_0x00030015 = (0x00030015);
        /// <summary>
        /// Declared out of numeric order, between numbers 0x0015 and 0x0016. A const takes its
        /// value only from its initializer, so its position in the class changes nothing. Searching
        /// by value rather than by position is the reliable way to find an id.
        /// </summary>
        public const int MSG_0x0002001A = (0x0002001A);
        public const int MSG_0x0003001A = (0x0003001A);
        public const int MSG_0x00020016 = (0x00020016);
        public const int MSG_0x00030016 = (0x00030016);
        public const int MSG_0x00020017 = (0x00020017);
        public const int MSG_0x00030017 = (0x00030017);
        public const int MSG_0x00020018 = (0x00020018);
        public const int MSG_0x00030018 = (0x00030018);
        public const int MSG_0x0002001B = (0x0002001B);
        public const int MSG_0x0003001B = (0x0003001B);
        public const int MSG_0x0002001C = (0x0002001C);
        public const int MSG_0x0003001C = (0x0003001C);
        public const int MSG_0x0002001D = (0x0002001D);
        public const int MSG_0x0003001D = (0x0003001D);
        public const int MSG_0x0002001E = (0x0002001E);
        public const int MSG_0x0003001E = (0x0003001E);
        public const int MSG_0x0002001F = (0x0002001F);
        public const int MSG_0x0003001F = (0x0003001F);
        /// <summary>
        /// Numbers 0x0030 to 0x0032 pair as usual, for example 0x00020031 with 0x00030031. Both
        /// name and value are hex, so 0x0030 is forty-eight, not thirty.
        /// </summary>
        public const int MSG_0x00020030 = (0x00020030);
        public const int MSG_0x00030030 = (0x00030030);
        public const int MSG_0x00020031 = (0x00020031);
        public const int MSG_0x00030031 = (0x00030031);
        public const int MSG_0x00020032 = (0x00020032);
        public const int MSG_0x00030032 = (0x00030032);
        /// <summary>
        /// Written with lowercase hex digits. C# reads 0x0002f001 and 0x0002F001 as the same
        /// number, but identifiers are case-sensitive. MSG_0x0002f001 must therefore be spelled
        /// with a lowercase f wherever it is referenced. A member named MSG_0x0002F001 would be a
        /// separate constant holding the same value.
        /// </summary>
        public const int MSG_0x0002f001 = (0x0002f001);
        public const int MSG_0x0003f001 = (0x0003f001);
        public const int MSG_0x0002f002 = (0x0002f002);
        public const int MSG_0x0003f002 = (0x0003f002);
        /// <summary>
        /// Number 0x0021 of the device group, declared after the first 0xF0xx entries. Its reply on
        /// the next line is 0x00020021 + 0x00010000 = 0x00030021.
        /// </summary>
        public const int MSG_0x00020021 = (0x00020021);
        public const int MSG_0x00030021 = (0x00030021);
        public const int MSG_0x0002F003 = (0x0002F003);
        public const int MSG_0x0003F003 = (0x0003F003);
        /// <summary>
        /// Last device pair declared, 0x0002F005 with 0x0003F005; this is the upper value named in
        /// the region header.
        /// </summary>
        public const int MSG_0x0002F005 = (0x0002F005);
        public const int MSG_0x0003F005 = (0x0003F005);
        #endregion

        #region 004：登录登出，SerialNumber：0x00040000｜0x0004F001
        /// <summary>
        /// Login/logout group, request half 0x0004. Group 0x0004 is even like every request group
        /// here, so its reply base on the next line is 0x00040000 + 0x00010000 = 0x00050000.
        /// </summary>
        public const int SUB_MSG_LOGINOUT_REQUEST = (0x00040000);
        public const int SUB_MSG_LOGINOUT_RESPONSE = (0x00050000);
        public const int MSG_0x00040001 = (0x00040001);
        public const int MSG_0x00050001 = (0x00050001);
        public const int MSG_0x00040002 = (0x00040002);
        public const int MSG_0x00050002 = (0x00050002);
        public const int MSG_0x00040003 = (0x00040003);
        public const int MSG_0x00050003 = (0x00050003);
        public const int MSG_0x00040004 = (0x00040004);
        public const int MSG_0x00050004 = (0x00050004);
        public const int MSG_0x00040005 = (0x00040005);
        public const int MSG_0x00050005 = (0x00050005);
        public const int MSG_0x00040006 = (0x00040006);
        public const int MSG_0x00050006 = (0x00050006);
        public const int MSG_0x00040007 = (0x00040007);
        public const int MSG_0x00050007 = (0x00050007);
        public const int MSG_0x00040008 = (0x00040008);
        public const int MSG_0x00050008 = (0x00050008);
        public const int MSG_0x00040009 = (0x00040009);
        public const int MSG_0x00050009 = (0x00050009);
        /// <summary>
        /// Number 0x0010 is hexadecimal sixteen and is declared before 0x000A to 0x000F. Reading
        /// MSG_0x00040010 as decimal ten would point at the wrong message.
        /// </summary>
        public const int MSG_0x00040010 = (0x00040010);
        public const int MSG_0x00050010 = (0x00050010);
        public const int MSG_0x0004000A = (0x0004000A);
        public const int MSG_0x0005000A = (0x0005000A);
        public const int MSG_0x0004000B = (0x0004000B);
        public const int MSG_0x0005000B = (0x0005000B);
        public const int MSG_0x00040012 = (0x00040012);
        public const int MSG_0x00050012 = (0x00050012);
        /// <summary>
        /// A request with no reply constant. 0x0004F001 + 0x00010000 = 0x0005F001, which no member
        /// of this class holds, so deriving the reply by adding the group step yields an unnamed
        /// value.
        /// </summary>
        public const int MSG_0x0004F001 = (0x0004F001);
        public const int MSG_0x0004000C = (0x0004000C);
        public const int MSG_0x0005000C = (0x0005000C);
        public const int MSG_0x0004000D = (0x0004000D);
        public const int MSG_0x0005000D = (0x0005000D);
        public const int MSG_0x0004000E = (0x0004000E);
        public const int MSG_0x0005000E = (0x0005000E);
        public const int MSG_0x0004000F = (0x0004000F);
        public const int MSG_0x0005000F = (0x0005000F);
        /// <summary>
        /// Numbers 0x0100 to 0x0103 and 0x1001 sit in other parts of the 16-bit number space. Each
        /// still pairs with the value 0x00010000 above it, for example 0x00040100 with 0x00050100
        /// and 0x00041001 with 0x00051001.
        /// </summary>
        public const int MSG_0x00040100 = (0x00040100);
        public const int MSG_0x00050100 = (0x00050100);
        public const int MSG_0x00041001 = (0x00041001);
        public const int MSG_0x00051001 = (0x00051001);
        public const int MSG_0x00040101 = (0x00040101);
        public const int MSG_0x00050101 = (0x00050101);
        public const int MSG_0x00040102 = (0x00040102);
        public const int MSG_0x00050102 = (0x00050102);
        public const int MSG_0x00040103 = (0x00040103);
        public const int MSG_0x00050103 = (0x00050103);
        #endregion

        #region 006：卡相关，SerialNumber：0x00060000｜0x0006F006
        /// <summary>
        /// Card group: requests in upper half 0x0006, replies in 0x0007. The message number runs
        /// from 0x0001 up through 0x0029, plus the 0x01xx, 0x02xx and 0xF0xx numbers further down.
        /// </summary>
        public const int SUB_MSG_CARDABOUT_REQUEST = (0x00060000);
        /// <summary>
        /// Card response base. Clearing the low 16 bits of any card reply, for example 0x00070104,
        /// gives this value, 0x00070000.
        /// </summary>
        public const int SUB_MSG_CARDABOUT_RESPONSE = (0x00070000);
        public const int MSG_0x00060001 = (0x00060001);
        public const int MSG_0x00070001 = (0x00070001);
        public const int MSG_0x00060002 = (0x00060002);
        public const int MSG_0x00070002 = (0x00070002);
        public const int MSG_0x00060003 = (0x00060003);
        public const int MSG_0x00070003 = (0x00070003);
        public const int MSG_0x00060004 = (0x00060004);
        public const int MSG_0x00070004 = (0x00070004);
        public const int MSG_0x00060005 = (0x00060005);
        public const int MSG_0x00070005 = (0x00070005);
        public const int MSG_0x00060006 = (0x00060006);
        public const int MSG_0x00070006 = (0x00070006);
        public const int MSG_0x00060007 = (0x00060007);
        public const int MSG_0x00070007 = (0x00070007);
        public const int MSG_0x00060008 = (0x00060008);
        public const int MSG_0x00070008 = (0x00070008);
        public const int MSG_0x00060009 = (0x00060009);
        public const int MSG_0x00070009 = (0x00070009);
        public const int MSG_0x0006000A = (0x0006000A);
        public const int MSG_0x0007000A = (0x0007000A);
        public const int MSG_0x0006000B = (0x0006000B);
        public const int MSG_0x0007000B = (0x0007000B);
        public const int MSG_0x0006000C = (0x0006000C);
        public const int MSG_0x0007000C = (0x0007000C);
        public const int MSG_0x0006000D = (0x0006000D);
        public const int MSG_0x0007000D = (0x0007000D);
        public const int MSG_0x0006000E = (0x0006000E);
        public const int MSG_0x0007000E = (0x0007000E);
        public const int MSG_0x0006000F = (0x0006000F);
        public const int MSG_0x0007000F = (0x0007000F);
        public const int MSG_0x00060010 = (0x00060010);
        public const int MSG_0x00070010 = (0x00070010);
        public const int MSG_0x00060011 = (0x00060011);
        public const int MSG_0x00070011 = (0x00070011);
        public const int MSG_0x00060012 = (0x00060012);
        public const int MSG_0x00070012 = (0x00070012);
        /// <summary>
        /// Number 0x0027 is declared ahead of 0x0013 to 0x0026 and 0x0028. The pairing rule still
        /// holds: 0x00060027 + 0x00010000 = 0x00070027.
        /// </summary>
        public const int MSG_0x00060027 = (0x00060027);
        public const int MSG_0x00070027 = (0x00070027);
        /// <summary>
        /// 0x0006F001 has no 0x0007F001 partner declared here. The next request, 0x0006F002, does
        /// have one: its reply 0x0007F002 follows it.
        /// </summary>
        public const int MSG_0x0006F001 = (0x0006F001);
        public const int MSG_0x0006F002 = (0x0006F002);
        public const int MSG_0x0007F002 = (0x0007F002);
        /// <summary>
        /// From 0x0006F003 to 0x0006F006 the requests stand alone again; adding the group step
        /// gives 0x0007F003 to 0x0007F006, which no member here holds.
        /// </summary>
        public const int MSG_0x0006F003 = (0x0006F003);
        public const int MSG_0x0006F004 = (0x0006F004);
        public const int MSG_0x0006F005 = (0x0006F005);
        public const int MSG_0x0006F006 = (0x0006F006);
        public const int MSG_0x00060013 = (0x00060013);
        public const int MSG_0x00070013 = (0x00070013);
        public const int MSG_0x00060014 = (0x00060014);
        public const int MSG_0x00070014 = (0x00070014);
        public const int MSG_0x00060015 = (0x00060015);
        public const int MSG_0x00070015 = (0x00070015);
        public const int MSG_0x00060016 = (0x00060016);
        public const int MSG_0x00070016 = (0x00070016);
        public const int MSG_0x00060017 = (0x00060017);
        public const int MSG_0x00070017 = (0x00070017);
        public const int MSG_0x00060018 = (0x00060018);
        public const int MSG_0x00070018 = (0x00070018);
        public const int MSG_0x00060019 = (0x00060019);
        public const int MSG_0x00070019 = (0x00070019);
        public const int MSG_0x0006001A = (0x0006001A);
        public const int MSG_0x0007001A = (0x0007001A);
        public const int MSG_0x0006001B = (0x0006001B);
        public const int MSG_0x0007001B = (0x0007001B);
        public const int MSG_0x0006001C = (0x0006001C);
        public const int MSG_0x0007001C = (0x0007001C);
        public const int MSG_0x0006001D = (0x0006001D);
        public const int MSG_0x0007001D = (0x0007001D);
        public const int MSG_0x0006001E = (0x0006001E);
        public const int MSG_0x0007001E = (0x0007001E);
        public const int MSG_0x0006001F = (0x0006001F);
        public const int MSG_0x0007001F = (0x0007001F);
        public const int MSG_0x00060020 = (0x00060020);
        public const int MSG_0x00070020 = (0x00070020);
        public const int MSG_0x00060021 = (0x00060021);
        public const int MSG_0x00070021 = (0x00070021);
        public const int MSG_0x00060022 = (0x00060022);
        public const int MSG_0x00070022 = (0x00070022);
        public const int MSG_0x00060023 = (0x00060023);
        public const int MSG_0x00070023 = (0x00070023);
        public const int MSG_0x00060024 = (0x00060024);
        public const int MSG_0x00070024 = (0x00070024);
        public const int MSG_0x00060025 = (0x00060025);
        public const int MSG_0x00070025 = (0x00070025);
        public const int MSG_0x00060026 = (0x00060026);
        public const int MSG_0x00070026 = (0x00070026);
        public const int MSG_0x00060028 = (0x00060028);
        public const int MSG_0x00070028 = (0x00070028);
        public const int MSG_0x00060029 = (0x00060029);
        public const int MSG_0x00070029 = (0x00070029);
        /// <summary>
        /// Numbers 0x0100 to 0x0104 and 0x0201 follow the same pairing. For example, 0x00060201 +
        /// 0x00010000 = 0x00070201.
        /// </summary>
        public const int MSG_0x00060100 = (0x00060100);
        public const int MSG_0x00070100 = (0x00070100);
        public const int MSG_0x00060101 = (0x00060101);
        public const int MSG_0x00070101 = (0x00070101);
        public const int MSG_0x00060102 = (0x00060102);
        public const int MSG_0x00070102 = (0x00070102);
        public const int MSG_0x00060103 = (0x00060103);
        public const int MSG_0x00070103 = (0x00070103);
        public const int MSG_0x00060104 = (0x00060104);
        public const int MSG_0x00070104 = (0x00070104);
        public const int MSG_0x00060201 = (0x00060201);
        public const int MSG_0x00070201 = (0x00070201);
        #endregion

        #region 008：数据库相关，SerialNumber：0x00080000｜0x00080002
        /// <summary>
        /// Database group with two numbers: 0x00080001 pairs with 0x00090001, and 0x00080002 pairs
        /// with 0x00090002. The base 0x00080000 is even, so its reply base is 0x00090000.
        /// </summary>
        public const int SUB_MSG_DATABASEABOUT_REQUEST = (0x00080000);
        public const int SUB_MSG_DATABASEABOUT_RESPONSE = (0x00090000);
        public const int MSG_0x00080001 = (0x00080001);
        public const int MSG_0x00090001 = (0x00090001);
        public const int MSG_0x00080002 = (0x00080002);
        public const int MSG_0x00090002 = (0x00090002);
        #endregion

        #region 010：地图相关，SerialNumber：0x000A0000｜0x000AF011
        /// <summary>
        /// Map group: request half 0x000A, reply half 0x000B. The lowest number declared in this
        /// group is 0x0005, so 0x000A0001 to 0x000A0004 are not names in this class.
        /// </summary>
        public const int SUB_MSG_MAP_REQUEST = (0x000A0000);
        public const int SUB_MSG_MAP_RESPONSE = (0x000B0000);
        public const int MSG_0x000A0005 = (0x000A0005);
        public const int MSG_0x000B0005 = (0x000B0005);
        public const int MSG_0x000A0006 = (0x000A0006);
        public const int MSG_0x000B0006 = (0x000B0006);
        public const int MSG_0x000A0007 = (0x000A0007);
        public const int MSG_0x000B0007 = (0x000B0007);
        public const int MSG_0x000A0008 = (0x000A0008);
        public const int MSG_0x000B0008 = (0x000B0008);
        public const int MSG_0x000A0009 = (0x000A0009);
        public const int MSG_0x000B0009 = (0x000B0009);
        public const int MSG_0x000A000A = (0x000A000A);
        public const int MSG_0x000B000A = (0x000B000A);
        /// <summary>
        /// The map numbers fall into bands 0x01xx, 0x02xx and 0x026x. Each band pairs by adding the
        /// group step, for example 0x000A0260 + 0x00010000 = 0x000B0260.
        /// </summary>
        public const int MSG_0x000A0100 = (0x000A0100);
        public const int MSG_0x000B0100 = (0x000B0100);
        public const int MSG_0x000A0101 = (0x000A0101);
        public const int MSG_0x000B0101 = (0x000B0101);
        public const int MSG_0x000A0102 = (0x000A0102);
        public const int MSG_0x000B0102 = (0x000B0102);
        public const int MSG_0x000A0103 = (0x000A0103);
        public const int MSG_0x000B0103 = (0x000B0103);
        public const int MSG_0x000A0104 = (0x000A0104);
        public const int MSG_0x000B0104 = (0x000B0104);
        public const int MSG_0x000A0200 = (0x000A0200);
        public const int MSG_0x000B0200 = (0x000B0200);
        public const int MSG_0x000A0201 = (0x000A0201);
        public const int MSG_0x000B0201 = (0x000B0201);
        public const int MSG_0x000A0202 = (0x000A0202);
        public const int MSG_0x000B0202 = (0x000B0202);
        public const int MSG_0x000A0203 = (0x000A0203);
        public const int MSG_0x000B0203 = (0x000B0203);
        public const int MSG_0x000A0260 = (0x000A0260);
        public const int MSG_0x000B0260 = (0x000B0260);
        public const int MSG_0x000A0261 = (0x000A0261);
        public const int MSG_0x000B0261 = (0x000B0261);
        /// <summary>
        /// Numbers 0xF001 to 0xF003, 0xF010 and 0xF011 are declared as requests only. Adding the
        /// group step, for example 0x000AF010 to 0x000BF010, gives values no constant here names.
        /// </summary>
        public const int MSG_0x000AF001 = (0x000AF001);
        public const int MSG_0x000AF002 = (0x000AF002);
        public const int MSG_0x000AF003 = (0x000AF003);
        public const int MSG_0x000AF010 = (0x000AF010);
        public const int MSG_0x000AF011 = (0x000AF011);
        #endregion

        #region 014：报警设备的数据，SerialNumber：0x000E0000｜0x000EF001，0x000EF100｜0x000EF101
        /// <summary>
        /// Alarm group: 0x000E requests and 0x000F replies. The odd reply group sits directly above
        /// the even request group here as well, since 0x000E0000 + 0x00010000 = 0x000F0000.
        /// </summary>
        public const int SUB_MSG_Alarm_REQUEST = (0x000E0000);
        public const int SUB_MSG_Alarm_RESPONSE = (0x000F0000);
        public const int MSG_0x000E0001 = (0x000E0001);
        public const int MSG_0x000F0001 = (0x000F0001);
        public const int MSG_0x000E0002 = (0x000E0002);
        public const int MSG_0x000F0002 = (0x000F0002);
        /// <summary>
        /// 0x000EF001 is placed between numbers 0x0002 and 0x0004, and 0x0003 comes after 0x0005;
        /// only the values matter. 0x000EF001 pairs with 0x000FF001 on the next line.
        /// </summary>
        public const int MSG_0x000EF001 = (0x000EF001);
        public const int MSG_0x000FF001 = (0x000FF001);
        public const int MSG_0x000E0004 = (0x000E0004);
        public const int MSG_0x000F0004 = (0x000F0004);
        public const int MSG_0x000E0005 = (0x000E0005);
        public const int MSG_0x000F0005 = (0x000F0005);
        /// <summary>
        /// Number 0x0003 pairs with 0x000F0003 even though it is declared after 0x0004 and 0x0005.
        /// </summary>
        public const int MSG_0x000E0003 = (0x000E0003);
        public const int MSG_0x000F0003 = (0x000F0003);
        /// <summary>
        /// Numbers 0x0100 to 0x0103 of the alarm group pair as usual, for example 0x000E0102 with
        /// 0x000F0102.
        /// </summary>
        public const int MSG_0x000E0100 = (0x000E0100);
        public const int MSG_0x000F0100 = (0x000F0100);
        public const int MSG_0x000E0101 = (0x000E0101);
        public const int MSG_0x000F0101 = (0x000F0101);
        public const int MSG_0x000E0102 = (0x000E0102);
        public const int MSG_0x000F0102 = (0x000F0102);
        public const int MSG_0x000E0103 = (0x000E0103);
        public const int MSG_0x000F0103 = (0x000F0103);
        /// <summary>
        /// Requests 0x000EF100 and 0x000EF101 make up the second range named in the region header,
        /// and neither has a reply constant. Adding the group step gives 0x000FF100 and 0x000FF101,
        /// which no member here holds.
        /// </summary>
        public const int MSG_0x000EF100 = (0x000EF100);
        public const int MSG_0x000EF101 = (0x000EF101);
        #endregion

        #region 018：读取电流表信息，SerialNumber：0x00160000｜0x0016F001

        /// <summary>
        /// [1]：请求定位电流表
        /// </summary>
        public const int SUB_MSG_AMMETER_REQUEST = (0x00160000);
        /// <summary>
        /// [1]：响应定位电流表
        /// </summary>
        public const int SUB_MSG_AMMETER_RESPONSE = (0x00170000);
        /// <summary>
        /// [1]：请求定位电流表
        /// </summary>
        public const int MSG_0x00160001 = (0x00160001);
        /// <summary>
        /// [1]：响应定位电流表
        /// </summary>
        public const int MSG_0x00170001 = (0x00170001);
        /// <summary>
        /// [2]：请求使能电流表
        /// </summary>
        public const int MSG_0x00160002 = (0x00160002);
        /// <summary>
        /// [2]：响应使能电流表
        /// </summary>
        public const int MSG_0x00170002 = (0x00170002);
        /// <summary>
        /// [3]：请求定位电流表
        /// </summary>
        public const int MSG_0x00160003 = (0x00160003);
        /// <summary>
        /// [3]：响应定位电流表
        /// </summary>
        public const int MSG_0x00170003 = (0x00170003);
        /// <summary>
        /// [4]：请求定位电流表
        /// </summary>
        public const int MSG_0x00160004 = (0x00160004);
        /// <summary>
        /// [4]：响应定位电流表
        /// </summary>
        public const int MSG_0x00170004 = (0x00170004);
        /// <summary>
        /// [5]：请求定位电流表
        /// </summary>
        public const int MSG_0x00160005 = (0x00160005);
        /// <summary>
        /// [5]：响应定位电流表
        /// </summary>
        public const int MSG_0x00170005 = (0x00170005);
        /// <summary>
        /// [6]：请求定位电流表
        /// </summary>
        public const int MSG_0x00160006 = (0x00160006);
        /// <summary>
        /// [6]：响应定位电流表
        /// </summary>
        public const int MSG_0x00170006 = (0x00170006);
        /// <summary>
        /// [7]：请求定位电流表
        /// </summary>
        public const int MSG_0x00160007 = (0x00160007);
        /// <summary>
        /// [7]：响应定位电流表
        /// </summary>
        public const int MSG_0x00170007 = (0x00170007);
        /// <summary>
        /// [8]：请求定位电流表
        /// </summary>
        public const int MSG_0x00160008 = (0x00160008);
        /// <summary>
        /// [8]：响应定位电流表
        /// </summary>
        public const int MSG_0x00170008 = (0x00170008);
        /// <summary>
        /// [9]：读取电流测量值
        /// </summary>
        public const int MSG_0x00160009 = (0x00160009);
        /// <summary>
        /// [9]：读取电流测量值
        /// </summary>
        public const int MSG_0x00170009 = (0x00170009);
        /// <summary>
        /// Request in the 0xF001 slot of group 0x0016. It has no doc comment and no reply constant,
        /// and the reply formula would give 0x0017F001, which is not declared here. Group 0x0016 is
        /// numerically above 0x0012, even though the regions in this class are not laid out in
        /// numeric order.
        /// </summary>
        public const int MSG_0x0016F001 = (0x0016F001);
        #endregion

        #region 021：数据库维护，SerialNumber：0x00200000｜0x0020000A

        /// <summary>
        /// [33]：请求数据库开关功能
        /// </summary>
        public const int SUB_MSG_DATABASE_REQUEST = (0x00200000);
        /// <summary>
        /// [33]：响应数据库开关功能
        /// </summary>
        public const int SUB_MSG_DATABASE_RESPONSE = (0x00210000);
        /// <summary>
        /// [33]：请求数据库开关功能
        /// </summary>
        public const int MSG_0x00200001 = (0x00200001);
        /// <summary>
        /// [33]：响应数据库开关功能
        /// </summary>
        public const int MSG_0x00210001 = (0x00210001);
        /// <summary>
        /// [34]：请求数据库DEPUG_DATA_OUTPUT_ENABLE指令-使能标志
        /// </summary>
        public const int MSG_0x00200002 = (0x00200002);
        /// <summary>
        /// [34]：响应数据库DEPUG_DATA_OUTPUT_ENABLE指令-使能标志
        /// </summary>
        public const int MSG_0x00210002 = (0x00210002);
        /// <summary>
        /// [35]：请求数据库标签处理功能
        /// </summary>
        public const int MSG_0x00200003 = (0x00200003);
        /// <summary>
        /// [35]：响应数据库标签处理功能
        /// </summary>
        public const int MSG_0x00210003 = (0x00210003);
        /// <summary>
        /// [36]：请求数据库日志使能功能
        /// </summary>
        public const int MSG_0x00200004 = (0x00200004);
        /// <summary>
        /// [36]：响应数据库日志使能功能
        /// </summary>
        public const int MSG_0x00210004 = (0x00210004);
        /// <summary>
        /// [37]：请求数据库日志使能功能
        /// </summary>
        public const int MSG_0x00200005 = (0x00200005);
        /// <summary>
        /// [37]：响应数据库日志使能功能
        /// </summary>
        public const int MSG_0x00210005 = (0x00210005);
        /// <summary>
        /// [38]：请求查看围栏日志
        /// </summary>
        public const int MSG_0x00200006 = (0x00200006);
        /// <summary>
        /// [38]：响应查看围栏日志
        /// </summary>
        public const int MSG_0x00210006 = (0x00210006);
        /// <summary>
        /// [39]：请求过滤大灯和白线
        /// </summary>
        public const int MSG_0x00200007 = (0x00200007);
        /// <summary>
        /// [39]：响应过滤大灯和白线
        /// </summary>
        public const int MSG_0x00210007 = (0x00210007);
        /// <summary>
        /// [40]：请求配置围栏log
        /// </summary>
        public const int MSG_0x00200008 = (0x00200008);
        /// <summary>
        /// [40]：响应配置围栏log
        /// </summary>
        public const int MSG_0x00210008 = (0x00210008);
        /// <summary>
        /// [42]：请求剔除开关
        /// </summary>
        public const int MSG_0x00200009 = (0x00200009);
        /// <summary>
        /// [42]：响应剔除开关
        /// </summary>
        public const int MSG_0x00210009 = (0x00210009);
        /// <summary>
        /// Number 0x000A of group 0x0020. Unlike its neighbours it carries no doc comment, so only
        /// its value is stated in this class.
        /// </summary>
        public const int MSG_0x0020000A = (0x0020000A);
        /// <summary>
        /// Reply partner: 0x0020000A + 0x00010000 = 0x0021000A, the largest value in the class and
        /// far below int.MaxValue, 0x7FFFFFFF. A hex literal above 0x7FFFFFFF is typed uint in C#
        /// and cannot initialise an int const without a cast. Groups from 0x8000 upward therefore
        /// could not be added in this same form.
        /// </summary>
        public const int MSG_0x0021000A = (0x0021000A);

        #endregion

        #region 019：多媒体相关（本机地址和中心地址），SerialNumber：0x00120000｜0x0012F001

        /// <summary>
        /// [1]：请求音频和视频地址的命令
        /// </summary>
        public const int SUB_MSG_MEDIA_REQUEST = (0x00120000);
        /// <summary>
        /// [1]：响应音频和视频地址的命令
        /// </summary>
        public const int SUB_MSG_MEDIA_RESPONSE = (0x00130000);
        /// <summary>
        /// [1]：请求音频和视频地址的命令
        /// </summary>
        public const int MSG_0x00120001 = (0x00120001);
        /// <summary>
        /// [1]：响应音频和视频地址的命令
        /// </summary>
        public const int MSG_0x00130001 = (0x00130001);
        /// <summary>
        /// [2]：请求服务器WIFI的ssid
        /// </summary>
        public const int MSG_0x00120002 = (0x00120002);
        /// <summary>
        /// [2]：响应服务器WIFI的ssid
        /// </summary>
        public const int MSG_0x00130002 = (0x00130002);
        /// <summary>
        /// [3]：请求服务器WIFI的密码
        /// </summary>
        public const int MSG_0x00120003 = (0x00120003);
        /// <summary>
        /// [3]：响应服务器WIFI的密码
        /// </summary>
        public const int MSG_0x00130003 = (0x00130003);
        /// <summary>
        /// [4]：请求MQDB_SERIAL_NUMBER_DEVCMD_TABLE
        /// </summary>
        public const int MSG_0x00120004 = (0x00120004);
        /// <summary>
        /// [4]：响应MQDB_SERIAL_NUMBER_DEVCMD_TABLE
        /// </summary>
        public const int MSG_0x00130004 = (0x00130004);
        /// <summary>
        /// [5]：请求获取音频文件NUMBER
        /// </summary>
        public const int MSG_0x00120005 = (0x00120005);
        /// <summary>
        /// [5]：响应获取音频文件NUMBER
        /// </summary>
        public const int MSG_0x00130005 = (0x00130005);
        /// <summary>
        /// [6]：请求配置摄像头车牌号码
        /// </summary>
        public const int MSG_0x00120006 = (0x00120006);
        /// <summary>
        /// [6]：响应配置摄像头车牌号码
        /// </summary>
        public const int MSG_0x00130006 = (0x00130006);
        /// <summary>
        /// [7]：请求下载音频文件
        /// </summary>
        public const int MSG_0x00120007 = (0x00120007);
        /// <summary>
        /// [7]：响应下载音频文件
        /// </summary>
        public const int MSG_0x00130007 = (0x00130007);
        /// <summary>
        /// [8]：请求播放配置摄像头车牌号码的声音
        /// </summary>
        public const int MSG_0x00120008 = (0x00120008);
        /// <summary>
        /// [8]：响应播放配置摄像头车牌号码的声音
        /// </summary>
        public const int MSG_0x00130008 = (0x00130008);
        /// <summary>
        /// [9]：请求修改WIFI的ssid
        /// </summary>
        public const int MSG_0x00120009 = (0x00120009);
        /// <summary>
        /// [9]：响应修改WIFI的ssid
        /// </summary>
        public const int MSG_0x00130009 = (0x00130009);
        /// <summary>
        /// [10]：请求修改WIFI的密码
        /// </summary>
        public const int MSG_0x0012000A = (0x0012000A);
        /// <summary>
        /// [10]：响应修改WIFI的密码
        /// </summary>
        public const int MSG_0x0013000A = (0x0013000A);
        /// <summary>
        /// [11]：请求APP_TCP测试指令
        /// </summary>
        public const int MSG_0x0012000B = (0x0012000B);
        /// <summary>
        /// [11]：响应APP_TCP测试指令
        /// </summary>
        public const int MSG_0x0013000B = (0x0013000B);
        /// <summary>
        /// [12]：请求APP指令
        /// </summary>
        public const int MSG_0x0012000C = (0x0012000C);
        /// <summary>
        /// [12]：响应APP指令
        /// </summary>
        public const int MSG_0x0013000C = (0x0013000C);
        /// <summary>
        /// [13]：请求APP指令1-删除音频LOG
        /// </summary>
        public const int MSG_0x0012000D = (0x0012000D);
        /// <summary>
        /// [13]：响应APP指令1-删除音频LOG
        /// </summary>
        public const int MSG_0x0013000D = (0x0013000D);
        /// <summary>
        /// [14]：请求获取当前音频文件的ID
        /// </summary>
        public const int MSG_0x0012000E = (0x0012000E);
        /// <summary>
        /// [14]：响应当前音频文件的ID
        /// </summary>
        public const int MSG_0x0013000E = (0x0013000E);
        /// <summary>
        /// [15]：请求读取音频配置信息
        /// </summary>
        public const int MSG_0x0012000F = (0x0012000F);
        /// <summary>
        /// [15]：响应读取音频配置信息
        /// </summary>
        public const int MSG_0x0013000F = (0x0013000F);
        /// <summary>
        /// [15]：请求配置音频文件数量并清空文件
        /// </summary>
        public const int MSG_0x00120010 = (0x00120010);
        /// <summary>
        /// [15]：响应配置音频文件数量并清空文件
        /// </summary>
        public const int MSG_0x00130010 = (0x00130010);
        /// <summary>
        /// [1]：请求音频和视频参数
        /// </summary>
        public const int MSG_0x00120011 = (0x00120011);
        /// <summary>
        /// [1]：响应音频和视频参数
        /// </summary>
        public const int MSG_0x00130011 = (0x00130011);
        /// <summary>
        /// [2]：请求上报摄像头缓存数据
        /// </summary>
        public const int MSG_0x00120012 = (0x00120012);
        /// <summary>
        /// [2]：响应上报摄像头缓存数据
        /// </summary>
        public const int MSG_0x00130012 = (0x00130012);
        /// <summary>
        /// [2]：请求上报摄像头缓存数据
        /// </summary>
        public const int MSG_0x00120013 = (0x00120013);
        /// <summary>
        /// [2]：响应上报摄像头缓存数据
        /// </summary>
        public const int MSG_0x00130013 = (0x00130013);
        /// <summary>
        /// [5]：请求修改WIFI参数
        /// </summary>
        public const int MSG_0x00120030 = (0x00120030);
        /// <summary>
        /// [5]：响应修改WIFI参数
        /// </summary>
        public const int MSG_0x00130030 = (0x00130030);
        /// <summary>
        /// [6]：请求运营商命令
        /// </summary>
        public const int MSG_0x00120031 = (0x00120031);
        /// <summary>
        /// [6]：响应运营商命令
        /// </summary>
        public const int MSG_0x00130031 = (0x00130031);
        /// <summary>
        /// [7]：请求结构化数据的分片上传
        /// </summary>
        public const int MSG_0x00120032 = (0x00120032);
        /// <summary>
        /// [7]：响应结构化数据的分片上传
        /// </summary>
        public const int MSG_0x00130032 = (0x00130032);
        /// <summary>
        /// [8]：请求电桩端的tcp和udp的socket
        /// </summary>
        public const int MSG_0x00120033 = (0x00120033);
        /// <summary>
        /// [8]：响应电桩端的tcp和udp的socket
        /// </summary>
        public const int MSG_0x00130033 = (0x00130033);
        /// <summary>
        /// [16]：请求本机地址
        /// </summary>
        public const int MSG_0x00120050 = (0x00120050);
        /// <summary>
        /// [16]：响应本机地址
        /// </summary>
        public const int MSG_0x00130050 = (0x00130050);
        /// <summary>
        /// [17]：请求中心端地址
        /// </summary>
        public const int MSG_0x00120051 = (0x00120051);
        /// <summary>
        /// [17]：响应中心端地址
        /// </summary>
        public const int MSG_0x00130051 = (0x00130051);
        /// <summary>
        /// [18]：请求同时发送APP的TCP和UDP测试结果
        /// </summary>
        public const int MSG_0x00120052 = (0x00120052);
        /// <summary>
        /// [18]：响应同时发送APP的TCP和UDP测试结果
        /// </summary>
        public const int MSG_0x00130052 = (0x00130052);
        /// <summary>
        /// [29]：请求使用回环地址作为本机地址
        /// </summary>
        public const int MSG_0x0012F001 = (0x0012F001);
        /// <summary>
        /// [29]：响应使用回环地址作为本机地址
        /// </summary>
        public const int MSG_0x0013F001 = (0x0013F001);
        #endregion

        #endregion
    }
}
