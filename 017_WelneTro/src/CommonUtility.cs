/*
 * Static helpers for byte arrays, files and images: zlib compression through a native library
 * picked at run time, MD5 hex digests, byte-array comparison and hex formatting, GDI captures of
 * the whole virtual screen through a window's device context, and conversion of image bytes into
 * frozen WPF BitmapImage objects. Compress and Uncompress go through ForThisSystem, which adapts
 * the pointer-sized-length libz entry points to the 32-bit-length delegate that
 * CompressOrUncompress calls. PrintWindowClientImage crops the result of PrintWindowFullImage.
 * BytesToBitmapImage sniffs the format with CheckImageType against s_imageTag, which is built once
 * at type initialization. Most failures are caught and reported as null, an empty string or
 * IntPtr.Zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;

namespace WelneTro
{
    /// <summary>
    /// 通用化函数类
    /// </summary>
    public static class CommonUtility
    {
        /// <summary>
        /// Shared shape of the zlib compress and uncompress calls: destLen carries the output
        /// buffer capacity in and, on success, the number of bytes written out; lengths are 32-bit
        /// here.
        /// </summary>
        private delegate ZipResultCode DlgCompressOrUncompress(IntPtr dest, ref uint destLen, IntPtr source, uint sourceLen);

        /// <summary>
        /// Windows import; zlib's uLong is 32 bits on Windows, so uint matches its length
        /// parameters.
        /// </summary>
        [DllImport("Zlib.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "uncompress")]
        private static extern ZipResultCode Uncompress(
            IntPtr dest,
            ref uint destLen,
            IntPtr source,
            uint sourceLen);

        [DllImport("Zlib.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "compress")]
        private static extern ZipResultCode Compress(
            IntPtr dest,
            ref uint destLen,
            IntPtr source,
            uint sourceLen);

        // zlib 的 uLong 在 Linux 等 LP64 系统上是 64 位
        [DllImport("libz.so.1", CallingConvention = CallingConvention.Cdecl, EntryPoint = "uncompress")]
        private static extern ZipResultCode UncompressLP64(IntPtr dest, ref nuint destLen, IntPtr source, nuint sourceLen);

        [DllImport("libz.so.1", CallingConvention = CallingConvention.Cdecl, EntryPoint = "compress")]
        private static extern ZipResultCode CompressLP64(IntPtr dest, ref nuint destLen, IntPtr source, nuint sourceLen);

        /// <summary>
        /// Returns the Windows import unchanged on Windows; elsewhere wraps the LP64 function lp64
        /// in a delegate of the 32-bit shape, so CompressOrUncompress needs only one code path.
        /// </summary>
        private static DlgCompressOrUncompress ForThisSystem(DlgCompressOrUncompress action, Func<IntPtr, nuint, IntPtr, nuint, Tuple<ZipResultCode, nuint>> lp64)
        {
            if (OperatingSystem.IsWindows())
            {
                return action;
            }
            // The uint lengths widen to nuint without loss, and the written length is narrowed
            // back, which fits because zlib never reports more than the capacity passed in.
            return delegate(IntPtr dest, ref uint destLen, IntPtr source, uint sourceLen)
            {
                var result = lp64(dest, destLen, source, sourceLen);
                destLen = (uint)result.Item2;
                return result.Item1;
            };
        }

        /// <summary>
        /// 解压，若失败则返回空
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static byte[] Uncompress(this byte[] source)
        {
            // The tuple reads n after UncompressLP64 returns, because C# evaluates arguments left
            // to right, so Item2 carries the updated output length.
            return source.CompressOrUncompress(ForThisSystem(Uncompress, (d, n, src, len) => Tuple.Create(UncompressLP64(d, ref n, src, len), n)));
        }

        /// <summary>
        /// 压缩，若失败则返回空
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static byte[] Compress(this byte[] source)
        {
            // Same adaptation as Uncompress, over the compress entry points.
            return source.CompressOrUncompress(ForThisSystem(Compress, (d, n, src, len) => Tuple.Create(CompressLP64(d, ref n, src, len), n)));
        }

        // 压缩或者解压
        private static byte[] CompressOrUncompress(this byte[] source, DlgCompressOrUncompress action)
        {
            // Stays null for a null source or action, or when anything throws.
            byte[] dest = null;
            if (null != source && null != action)
            {
                byte[] mDest;
                UInt32 nDestLen = 0;
                try
                {
                    // Output capacity is the larger of 16 times the input length and 5 << 20 =
                    // 5,242,880 bytes: a 100-byte input gets 5,242,880 bytes and a 1 MiB input
                    // gets 16 MiB. Decompressed data larger than this makes zlib report an error,
                    // which yields null.
                    nDestLen = (uint)Math.Max(source.Length << 4, 5 << 20);

                    mDest = new byte[nDestLen];
                    unsafe
                    {
                        // fixed pins both arrays so the garbage collector cannot move them while
                        // native code holds their addresses; the pins end when the block exits.
                        fixed (byte* pDest = mDest)
                        fixed (byte* pSource = source)
                        {
                            ZipResultCode rstCode = action((IntPtr)pDest, ref nDestLen, (IntPtr)pSource, (uint)source.Length);
                            // Any result other than OK is logged with the delegate's method name
                            // and numeric code, and returns null before the copy below runs.
                            if (ZipResultCode.OK != rstCode)
                            {
                                TestHelper.OutputMsg(String.Format("调用{0}方法失败,结果:{1},值:{2}", action.Method.Name, rstCode, (int)rstCode), true);
                                return null;
                            }
                        }
                    }
                    // nDestLen now holds the bytes actually written, so dest is trimmed to that
                    // size out of the oversized work buffer.
                    dest = new byte[nDestLen];
                    System.Buffer.BlockCopy(mDest, 0, dest, 0, dest.Length);
                }
                catch
                {
                    dest = null;
                }
            }
            return dest;
        }

        /// <summary>
        /// 打印字节数组
        /// </summary>
        /// <param name="byteArray"></param>
        /// <param name="bytesInEachRow"></param>
        public static void PrintByteArray(this byte[] byteArray, int bytesInEachRow = 8)
        {
            if (null != byteArray)
            {
                int bytesShowInEachRow = bytesInEachRow;
                // Initial capacity fits one row: two hex digits per byte plus one separator
                // between bytes, which is 23 characters for the default of 8.
                StringBuilder sb = new StringBuilder(2 * bytesShowInEachRow + (bytesShowInEachRow - 1));

                // There is no increment here because the inner loop advances totalByteIndex, so
                // bytesInEachRow must be positive for this loop to progress.
                for (int totalByteIndex = 0; totalByteIndex < byteArray.Length; )
                {
                    // bytesInEachRow is reused as the exclusive end index of the current row; with
                    // 8 per row, for example, the second row ends at 16.
                    bytesInEachRow = totalByteIndex + bytesShowInEachRow;
                    if (totalByteIndex > 0)
                    {
                        // Rows after the first are separated by CRLF.
                        sb.Append("\r\n");
                    }
                    for (int outIndex = totalByteIndex, inOutIndex = 0; (outIndex < bytesInEachRow) && (outIndex < byteArray.Length); ++totalByteIndex, ++outIndex, ++inOutIndex)
                    {
                        // 8字节换行
                        if ((inOutIndex > 0) && (0 == (inOutIndex % 8)))
                        {
                            // Within a row, each 8-byte boundary swaps the ':' just appended for a
                            // tab, so with 16 per row a row reads 00:01:...:07, a tab, then
                            // 08:...:0F. With the default of 8 per row, no tab appears.
                            sb.Remove(sb.Length - 1, 1);
                            sb.Append("\t");
                        }
                        // {0:X} gives uppercase hex without padding, so PadLeft makes each byte
                        // two digits; for example, 10 becomes 0A.
                        sb.Append(string.Format("{0:X}", byteArray[outIndex]).PadLeft(2, '0'));
                        // No ':' follows the last byte of a row or of the array.
                        if ((outIndex < bytesInEachRow - 1) && (outIndex < byteArray.Length - 1))
                        {
                            sb.Append(":");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 从文件中获取MD5字符串
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string GetMD5HashFromFile(string fileName)
        {
            try
            {
                // A missing file, or any exception such as a sharing violation, gives an empty
                // string rather than a hash.
                if (File.Exists(fileName))
                {
                    string md5Hash;
                    // FileShare.Read lets other readers open the file while it is hashed but
                    // refuses writers.
                    FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                    md5Hash = GetMD5HashFromFileStream(file);
                    file.Close();
                    return md5Hash;
                }
            }
            catch (Exception)
            {
            }

            return "";
        }

        /// <summary>
        /// 从文件异步中获取MD5字符串
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="resultAction"></param>
        public static void AsynGetMD5HashFromFile(string fileName, Action<string> resultAction)
        {
            // A null callback starts no thread, so nothing is computed.
            if (null != resultAction)
            {
                // Hashing runs on a new thread, and resultAction is invoked on that thread rather
                // than the caller's, so UI code must marshal back itself; a missing file delivers
                // an empty string.
                System.Threading.Thread deleteFilesThread = new System.Threading.Thread(() =>
                {
                    string resultStr = GetMD5HashFromFile(fileName);
                    resultAction(resultStr);
                });
                deleteFilesThread.Start();
            }
        }

        /// <summary>
        /// 从文件流中获取MD5字符串
        /// </summary>
        /// <param name="fileStream"></param>
        /// <returns></returns>
        public static string GetMD5HashFromFileStream(this FileStream fileStream)
        {
            try
            {
                if (null != fileStream)
                {
                    System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                    // ComputeHash reads from the stream's current position to its end, so a stream
                    // that was already partly read hashes only the remainder.
                    byte[] retVal = md5.ComputeHash(fileStream);

                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < retVal.Length; i++)
                    {
                        // Each of the 16 digest bytes becomes two lowercase hex digits, giving a
                        // 32-character result.
                        sb.Append(retVal[i].ToString("x2"));
                    }
                    return sb.ToString();
                }
            }
            catch (Exception)
            {
            }
            return "";
        }

        /// <summary>
        /// 获取MD5的编码值
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static string GetMD5HashFromBytes(this byte[] bytes)
        {
            try
            {
                if (null != bytes)
                {
                    System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();

                    // Same digest and lowercase hex encoding as GetMD5HashFromFileStream, computed
                    // over the whole array.
                    byte[] retVal = md5.ComputeHash(bytes, 0, bytes.Length);

                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < retVal.Length; i++)
                    {
                        sb.Append(retVal[i].ToString("x2"));
                    }
                    return sb.ToString();
                }
            }
            catch (Exception)
            {
            }
            return "";
        }

        /// <summary>
        /// 比较字节数组
        /// </summary>
        /// <param name="byteArray1"></param>
        /// <param name="byteArray2"></param>
        /// <returns></returns>
        public static int CompareTo(this byte[] byteArray1, byte[] byteArray2)
        {
            // Starts at 0, which stands when both arguments are the same array instance.
            int result = 0;
            if ((null != byteArray1) && (null != byteArray2))
            {
                if (!object.ReferenceEquals(byteArray1, byteArray2))
                {
                    // Ordering comes from a culture-sensitive string.CompareTo over the Base64
                    // text, not from raw byte values; arrays with equal contents still give 0.
                    var str1 = Convert.ToBase64String(byteArray1);
                    var str2 = Convert.ToBase64String(byteArray2);
                    result = str1.CompareTo(str2);
                }
            }
            else if (null == byteArray1)
            {
                // A null first array gives -1 even when the second is also null.
                result = -1;
            }
            else
            {
                // Reached only when the first array is non-null and the second is null.
                result = 1;
            }
            return result;
        }

        /// <summary>
        /// 获取窗体截屏
        /// </summary>
        /// <param name="hWnd">窗体句柄</param>
        /// <returns></returns>
        public static Bitmap PrintWindowFullImage(IntPtr hWnd)
        {
            Bitmap bitmap = null;
            try
            {
                var screenArray = Screen.AllScreens;

                Nullable<int> xShift;
                Nullable<int> yShift;
                Nullable<int> width = null;
                Nullable<int> height = null;
                Size size;

                IntPtr hWndScreen = hWnd;
                // A handle that is not a window returns null without touching any device context.
                if (WindowsAPI.WindowsFunction.IsWindow(hWndScreen))
                {
                    var hdc = WindowsAPI.WindowsFunction.GetDC(hWndScreen);
                    // Source offset and size come from the virtual screen, the bounding rectangle
                    // of all monitors, not from the window itself. With a monitor to the left of
                    // the primary one, the x offset is negative, for example -1920.
                    xShift = WindowsAPI.WindowsFunction.GetSystemMetrics(WindowsAPI.SMFlag.SM_XVIRTUALSCREEN);
                    yShift = WindowsAPI.WindowsFunction.GetSystemMetrics(WindowsAPI.SMFlag.SM_YVIRTUALSCREEN);
                    width = WindowsAPI.WindowsFunction.GetSystemMetrics(WindowsAPI.SMFlag.SM_CXVIRTUALSCREEN);
                    height = WindowsAPI.WindowsFunction.GetSystemMetrics(WindowsAPI.SMFlag.SM_CYVIRTUALSCREEN);
                    size = new Size(width.Value, height.Value);

                    if (hdc != IntPtr.Zero)
                    {
                        var memDC = WindowsAPI.WindowsFunction.CreateCompatibleDC(hdc);
                        if (memDC != IntPtr.Zero)
                        {
                            // The bitmap is compatible with the window's DC and spans the whole
                            // virtual screen, for example 3840x1080 for two side-by-side 1920x1080
                            // monitors.
                            var hBitmap = WindowsAPI.WindowsFunction.CreateCompatibleBitmap(hdc, size.Width, size.Height);
                            if (hBitmap != IntPtr.Zero)
                            {
                                // hBitmap must be selected into the memory DC for BitBlt to draw
                                // into it; hOld is kept so it can be restored afterwards.
                                var hOld = WindowsAPI.WindowsFunction.SelectObject(memDC, hBitmap);
                                const UInt32 SRCCOPY = 0x00CC0020 | 0x40000000;
                                // Copies the region starting at the virtual screen's top-left
                                // corner (xShift, yShift) into the bitmap at (0, 0).
                                WindowsAPI.WindowsFunction.BitBlt(memDC, 0, 0, size.Width, size.Height, hdc, xShift.Value, yShift.Value, SRCCOPY);
                                // FromHbitmap produces a GDI+ copy, so the GDI bitmap can be freed
                                // right after.
                                bitmap = System.Drawing.Image.FromHbitmap(hBitmap);
                                // The original object is selected back before DeleteObject,
                                // because GDI will not delete a bitmap that is still selected into
                                // a DC.
                                WindowsAPI.WindowsFunction.SelectObject(memDC, hOld);
                                WindowsAPI.WindowsFunction.DeleteObject(hBitmap);
                            }
                            WindowsAPI.WindowsFunction.DeleteDC(memDC);
                        }
                    }
                    // The window DC is released even when the memory DC or the bitmap could not be
                    // made.
                    WindowsAPI.WindowsFunction.ReleaseDC(hWndScreen, hdc);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged, and whatever bitmap was produced is returned, otherwise
                // null.
                TestHelper.OutputMsg(String.Format("截取窗体图片失败, 原因: {0}", ex.Message), true);
            }
            return bitmap;
        }

        /// <summary>
        /// 获取窗体HBITMAP, 记得删除位图!
        /// </summary>
        /// <param name="hWnd"></param>
        /// <returns></returns>
        public static IntPtr PrintWindowFullImageForHbitmap(IntPtr hWnd)
        {
            Nullable<int> xShift;
            Nullable<int> yShift;
            Nullable<int> width = null;
            Nullable<int> height = null;

            // Stays IntPtr.Zero unless CreateCompatibleBitmap succeeds.
            IntPtr hBitmap = IntPtr.Zero;
            try
            {
                var screenArray = Screen.AllScreens;

                Size size;

                IntPtr hWndScreen = hWnd;
                if (WindowsAPI.WindowsFunction.IsWindow(hWndScreen))
                {
                    var hdc = WindowsAPI.WindowsFunction.GetDC(hWndScreen);
                    xShift = WindowsAPI.WindowsFunction.GetSystemMetrics(WindowsAPI.SMFlag.SM_XVIRTUALSCREEN);
                    yShift = WindowsAPI.WindowsFunction.GetSystemMetrics(WindowsAPI.SMFlag.SM_YVIRTUALSCREEN);
                    width = WindowsAPI.WindowsFunction.GetSystemMetrics(WindowsAPI.SMFlag.SM_CXVIRTUALSCREEN);
                    height = WindowsAPI.WindowsFunction.GetSystemMetrics(WindowsAPI.SMFlag.SM_CYVIRTUALSCREEN);
                    size = new Size(width.Value, height.Value);

                    if (hdc != IntPtr.Zero)
                    {
                        var memDC = WindowsAPI.WindowsFunction.CreateCompatibleDC(hdc);
                        if (memDC != IntPtr.Zero)
                        {
                            // Same capture as PrintWindowFullImage, but the GDI bitmap itself is
                            // kept as the result.
                            hBitmap = WindowsAPI.WindowsFunction.CreateCompatibleBitmap(hdc, size.Width, size.Height);
                            if (hBitmap != IntPtr.Zero)
                            {
                                var hOld = WindowsAPI.WindowsFunction.SelectObject(memDC, hBitmap);
                                const UInt32 SRCCOPY = 0x00CC0020 | 0x40000000;
                                WindowsAPI.WindowsFunction.BitBlt(memDC, 0, 0, size.Width, size.Height, hdc, xShift.Value, yShift.Value, SRCCOPY);
                                // Unlike PrintWindowFullImage, the bitmap is only deselected and
                                // not deleted, so ownership passes to the caller.
                                WindowsAPI.WindowsFunction.SelectObject(memDC, hOld);
                            }
                            WindowsAPI.WindowsFunction.DeleteDC(memDC);
                        }
                    }
                    WindowsAPI.WindowsFunction.ReleaseDC(hWndScreen, hdc);
                }
            }
            catch (Exception ex)
            {
                TestHelper.OutputMsg(String.Format("截取窗体图片失败, 原因: {0}", ex.Message), true);
            }
            return hBitmap;
        }


        /// <summary>
        /// 获取窗体截屏
        /// </summary>
        /// <param name="hWnd">窗体句柄</param>
        /// <returns></returns>
        public static Bitmap PrintWindowClientImage(IntPtr hWnd)
        {
            WindowsAPI.RECT rect;
            Bitmap bitmap = null;

            // If GetClientRect fails, null is returned and nothing is captured.
            if (WindowsAPI.WindowsFunction.GetClientRect(hWnd, out rect))
            {
                // Client size comes from the window's client rectangle, while the capture spans
                // the virtual screen.
                var clientSize = new Size(rect.right - rect.left, rect.bottom - rect.top);
                var bitmapOrg = PrintWindowFullImage(hWnd);
                bitmap = bitmapOrg;
                if (null != bitmapOrg)
                {
                    // Crops only when the sizes differ; a capture of equal size is returned as it
                    // is.
                    if ((clientSize.Width != bitmapOrg.Width) || (clientSize.Height != bitmapOrg.Height))
                    {
                        bitmap = new Bitmap(clientSize.Width, clientSize.Height);
                        var bitmapGraphics = Graphics.FromImage(bitmap);

                        // The crop assumes equal left, right and bottom margins: x is half the
                        // width difference, and y leaves that same margin at the bottom. For a
                        // 1936x1096 capture and a 1920x1050 client, nShift is 8 and the source
                        // rectangle starts at (8, 38).
                        int nShift = (bitmapOrg.Width - clientSize.Width) / 2;
                        // Draws that source rectangle of bitmapOrg at (0, 0) of the client-sized
                        // bitmap, at pixel scale.
                        bitmapGraphics.DrawImage(bitmapOrg, 0, 0,
                            new System.Drawing.Rectangle(nShift,
                                bitmapOrg.Height - clientSize.Height - nShift,
                                clientSize.Width, clientSize.Height), GraphicsUnit.Pixel);

                        bitmapGraphics.Dispose();
                    }
                }
            }

            return bitmap;
        }

        /// <summary>
        /// 将字节数组转换为Image
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static BitmapImage BytesToBitmapImage(byte[] data)
        {
            BitmapImage bitMap = null;
            try
            {
                MemoryStream ms = null;
                // Only data whose first two bytes match the WMF entry is re-encoded; every other
                // format goes straight to the decoder.
                if (CheckImageType(data) == ImageType.WMF)///特殊的物联网msf, 无效尺寸
                {
                    ms = new System.IO.MemoryStream();
                    // GDI+ decodes the WMF from a second stream over the original bytes, while ms
                    // receives the re-encoded output.
                    var orgImage = System.Drawing.Image.FromStream(new MemoryStream(data));
                    int width = orgImage.Width;
                    int height = orgImage.Height;
                    // Caps the width at 5000 and scales the height by the same ratio, so
                    // 10000x3000 becomes 5000x1500. Height is capped only when the width is
                    // already within the limit.
                    if (width > 5000)/// 值有点大了, 会爆掉
                    {
                        width = 5000;
                        height = (int)(height / (orgImage.Width / Convert.ToDouble(width)));
                    }
                    else if (height > 5000)
                    {
                        // The height cap scales the width the same way, so 2000x8000 becomes
                        // 1250x5000.
                        height = 5000;
                        width = (int)(width / (orgImage.Height / Convert.ToDouble(height)));
                    }
                    var img = orgImage.GetThumbnailImage(width, height, () => { return true; }, System.IntPtr.Zero);///大小正常化
                    img.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);///默认用jpg存储
                    img.Dispose();
                    orgImage.Dispose();
                    orgImage = null;
                    img = null;
                }
                else
                {
                    // Non-WMF bytes are wrapped directly by the stream, without copying.
                    ms = new System.IO.MemoryStream(data);
                }

                bitMap = new BitmapImage();
                bitMap.BeginInit();
                // OnLoad decodes the whole stream during EndInit, so the image does not depend on
                // the stream afterwards.
                bitMap.CacheOption = BitmapCacheOption.OnLoad;
                // After Save, the WMF stream is positioned at its end, and the decoder reads from
                // the current position.
                ms.Seek(0, SeekOrigin.Begin);///流位置回归
                bitMap.StreamSource = ms;
                bitMap.EndInit();
                // Freeze makes the image immutable, so it can be used from threads other than the
                // one that created it.
                bitMap.Freeze();
            }
            catch
            {
            }
            return bitMap;
        }

        #region 图片格式类型

        /// <summary>
        /// 图片头字符
        /// </summary>
        private static System.Collections.Generic.SortedDictionary<int, ImageType> s_imageTag = InitImageTag();
        /// <summary>
        /// 根据数据头判断图像格式
        /// </summary>
        /// <param name="buf">待处理数据</param>
        /// <returns></returns>
        private static ImageType CheckImageType(byte[] buf)
        {
            // Null, or fewer than two bytes, cannot be matched and gives None.
            if (null == buf || buf.Length < 2)
                return ImageType.None;

            // The first two bytes form a little-endian 16-bit key; for example, bytes FF D8 make
            // 0xD8FF, which the table maps to JPG.
            int nBufFlag = buf[1] << 8 | buf[0];



            ImageType ret;
            // Keys that are not in the table give None.
            if (s_imageTag.TryGetValue(nBufFlag, out ret))
            {
                return ret;
            }
            else
            {
                return ImageType.None;
            }
        }
        /// <summary>
        /// 初始化图像头标志
        /// </summary>
        /// <returns></returns>
        private static System.Collections.Generic.SortedDictionary<int, ImageType> InitImageTag()
        {
            // Keys are the first two bytes read little-endian, as CheckImageType builds them. Add
            // throws on a duplicate key, which would make type initialization of CommonUtility
            // fail.
            System.Collections.Generic.SortedDictionary<int, ImageType> retValue
                = new System.Collections.Generic.SortedDictionary<int, ImageType>();

            retValue.Add(0x4D42, ImageType.BMP);
            retValue.Add(0xD8FF, ImageType.JPG);
            retValue.Add(0x4947, ImageType.GIF);
            retValue.Add(0x050A, ImageType.PCX);
            retValue.Add(0x5089, ImageType.PNG);
            retValue.Add(0x4238, ImageType.PSD);
            retValue.Add(0xA659, ImageType.RAS);
            retValue.Add(0xDA01, ImageType.SGI);
            retValue.Add(0x4949, ImageType.TIFF);
            retValue.Add(0xcdd7, ImageType.WMF);
            
            return retValue;
        }
	
#endregion
    }
}
