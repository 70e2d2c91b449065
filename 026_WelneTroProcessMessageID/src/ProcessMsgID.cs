namespace WelneTro.ProcessMessageID
{
    /// <summary>
    /// Every value is a const, so each caller gets the number copied in at build time. Changing a
    /// value means rebuilding every assembly that reads it.
    /// </summary>
    public class ProcessMsgID
    {
        // // Thông điệp từ hệ thống ra
        public const int MSG_0xE0001 = 917505;  // Gửi thông tin hệ thống đã khởi tạo xong.
        /// <summary>
        /// These two are written in decimal but equal the hex in their names: 917505 = 0xE0001 and
        /// 983041 = 0xF0001. If one form changes, change the other to match.
        /// </summary>
        public const int MSG_0xF0001 = 983041;  // Thông báo nguồn điện bị ngắt 

        #region ProcMsgID Run Normal Operation

        // Trạng thái chuõng trình :
        public const int MSG_0x00001 = 0x01;
        /// <summary>
        /// Each code 0x0000n in this group has a partner at 0x10000 + n, so 0x10005 = 0x10000 + 5
        /// goes with 0x05.
        /// </summary>
        public const int MSG_0x10001 = 0x10001;

        public const int MSG_0x00002 = 0x02;
        public const int MSG_0x10002 = 0x10002;

        public const int MSG_0x00003 = 0x03;
        public const int MSG_0x10003 = 0x10003;

        public const int MSG_0x00004 = 0x04;
        public const int MSG_0x10004 = 0x10004;

        public const int MSG_0x00005 = 0x05;
        public const int MSG_0x10005 = 0x10005;

        public const int MSG_0x00006 = 0x06;
        public const int MSG_0x10006 = 0x10006;

        public const int MSG_0x00007 = 0x07;
        public const int MSG_0x10007 = 0x10007;

        public const int MSG_0x00008 = 0x08;
        public const int MSG_0x10008 = 0x10008;

        public const int MSG_0x00009 = 0x09;
        public const int MSG_0x10009 = 0x10009;

        public const int MSG_0x0000A = 0x0A;
        public const int MSG_0x1000A = 0x1000A;

        public const int MSG_0x0000B = 0x0B;
        public const int MSG_0x1000B = 0x1000B;

        public const int MSG_0x0000C = 0x0C;
        public const int MSG_0x1000C = 0x1000C;

        public const int MSG_0x0000D = 0x0D;
        public const int MSG_0x1000D = 0x1000D;

        public const int MSG_0x0000E = 0x0E;
        public const int MSG_0x1000E = 0x1000E;

        public const int MSG_0x0000F = 0x0F;
        public const int MSG_0x1000F = 0x1000F;

        public const int MSG_0x00010 = 0x10;
        public const int MSG_0x10010 = 0x10010;

        public const int MSG_0x00011 = 0x11;
        public const int MSG_0x10011 = 0x10011;

        public const int MSG_0x00012 = 0x12;
        public const int MSG_0x10012 = 0x10012;

        public const int MSG_0x00013 = 0x13;
        public const int MSG_0x10013 = 0x10013;

        public const int MSG_0x00014 = 0x14;
        public const int MSG_0x10014 = 0x10014;

        public const int MSG_0x00015 = 0x15;
        public const int MSG_0x10015 = 0x10015;

        public const int MSG_0x00016 = 0x16;
        public const int MSG_0x10016 = 0x10016;

        #endregion
        #region Biên dịch tiền

         // // Hiển thị dịch tiền, hủy dịch.
        public const int MSG_0x20001 = 0x20001;

        // // Bắt đầu dịch 
        public const int MSG_0x20002 = 0x20002;
        // Trả phản hồi dịch tiền
        public const int MSG_0x20003 = 0x20003;
        /// <summary>
        /// A response uses the 0x3 group with the same low digits as its start code, so 0x30003
        /// answers 0x20003.
        /// </summary>
        public const int MSG_0x30003 = 0x30003;

        // // Bắt đầu dịch 
        public const int MSG_0x20004 = 0x20004;
        // Trả phản hồi dịch tiền
        public const int MSG_0x30004 = 0x30004;

        // // Bắt đầu dịch 
        public const int MSG_0x20005 = 0x20005;
        // Trả phản hồi dịch tiền
        public const int MSG_0x30005 = 0x30005;

        // // Bắt đầu dịch 
        public const int MSG_0x20006 = 0x20006;
        // Trả phản hồi dịch tiền
        public const int MSG_0x30006 = 0x30006;

        // // Bắt đầu dịch 
        public const int MSG_0x20007 = 0x20007;
        // Trả phản hồi dịch tiền
        public const int MSG_0x30007 = 0x30007;

        /// <summary>
        /// 0x20008, 0x2000A and 0x2000D have no 0x3 partner here, unlike the codes around them.
        /// </summary>
        public const int MSG_0x20008 = 0x20008;

        public const int MSG_0x20009 = 0x20009;
        public const int MSG_0x30009 = 0x30009;

        public const int MSG_0x2000A = 0x2000A;

        public const int MSG_0x2000B = 0x2000B;
        public const int MSG_0x3000B = 0x3000B;

        public const int MSG_0x2000C = 0x2000C;
        public const int MSG_0x3000C = 0x3000C;

        public const int MSG_0x2000D = 0x2000D;

        #endregion
        #region ProcMsg chạy kiểm tra lỗi

        /// <summary>
        /// A test request at 0x5000n has its result at 0x6000n with the same n, so 0x60001 reports
        /// on 0x50001.
        /// </summary>
        public const int MSG_0x50001 = 0x50001; // Hiển thị thông báo chạy test chạy test hệ thống.
        public const int MSG_0x60001 = 0x60001; // Trả về thông báo kết quả chạy test hệ thống.

        public const int MSG_0x50002 = 0x50002; // Hiển thị thông báo chạy test chạy test module vẫn chuyển
        public const int MSG_0x60002 = 0x60002; // Trả về thông báo kết quả chạy test module vẫn chuyển


        public const int MSG_0x50003 = 0x50003; // Hiển thị thông báo chạy test chạy test module nhận
        public const int MSG_0x60003 = 0x60003; // Trả về thông báo kết quả chạy test module nhận 

        public const int MSG_0x50004 = 0x50004; // Hiển thị thông báo chạy test chạy test module dịch
        public const int MSG_0x60004 = 0x60004; // Trả về thông báo kết quả chạy test module dịch
        #endregion
    }
}
