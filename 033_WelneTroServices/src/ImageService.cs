/*
 * Builds WPF bitmaps from raw bytes or from file URIs, wrapping them in Image controls or
 * returning a bare ImageSource. The three URI-based methods resolve paths the same way: a URI
 * containing the site-of-origin pack prefix is mapped onto UiServices.Path.AppPath, and any other
 * URI is read from its LocalPath. None of the results keeps a file open, because the file is
 * either decoded with OnLoad caching before its stream closes or copied into memory first. The
 * URI-based methods log failures through TestHelper, while GetImage lets errors propagate.
 */
namespace WelneTro.Services
{
    using System;
    using System.Windows.Media.Imaging;
    using System.Windows.Media;
    using System.IO;
    using System.Windows.Controls;

    /// <summary>
    /// 图像名称服务
    /// </summary>
    public static class ImageService
    {
        /// <summary>
        /// 从制定的buffer中得到图像
        /// </summary>
        /// <param name="buffer">包含图像信息的buffer</param>
        /// <returns>Image控件</returns>
        public static Image GetImage(byte[] buffer)
        {
            // The buffer must not be null here because its Length is read before the overload's
            // null check, so only the three-argument overload turns a null buffer into a null
            // result.
            return GetImage(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// 从制定的buffer中得到图像
        /// </summary>
        /// <param name="buffer">包含图像信息的buffer</param>
        /// <param name="offSet">图像在buffer中的偏移</param>
        /// <param name="count">图像占buffer的长度</param>
        /// <returns>Image控件</returns>
        public static Image GetImage(byte[] buffer, int offSet, int count)
        {
            Image image = null;
            // A null buffer returns null. Any other input either returns an Image or throws, for
            // example when offSet plus count runs past the end of the array (offset 10 and count
            // 100 on a 50-byte array).
            if (buffer != null)
            {
                MemoryStream stream = null;
                try
                {
                    stream = new MemoryStream(buffer, offSet, count);
                    BitmapImage bmpSource = new BitmapImage();
                    bmpSource.BeginInit();
                    // OnLoad makes EndInit decode the whole picture into memory, which is what
                    // lets the finally block close the stream right away without leaving the
                    // bitmap reading from a closed stream.
                    bmpSource.CacheOption = BitmapCacheOption.OnLoad;
                    bmpSource.StreamSource = stream;
                    bmpSource.EndInit();
                    image = new Image();
                    image.Source = bmpSource;
                }
                finally
                {
                    if (stream != null)
                    {
                        stream.Close();
                    }
                }
            }
            return image;
        }

        /// <summary>
        /// 从uri创建WPF image控件
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public static Image MakeImageByUri(Uri uri)
        {
            Image image = null;
            if (uri != null)
            {
                // The control is created before the try, so a missing or undecodable file still
                // gives the caller an Image, one with no Source; only a null uri yields null.
                image = new Image();
                FileStream strimg = null;

                try
                {
                    string file_path = "";
                    if (uri.OriginalString.IndexOf("pack://siteoforigin:,,,", 0, StringComparison.OrdinalIgnoreCase) != -1) //根据相对路径取绝对路径
                    {
                        file_path = UiServices.Path.AppPath + uri.LocalPath.Substring(1);
                    }
                    else
                    {
                        file_path = uri.LocalPath;
                    }

                    strimg = new FileStream(file_path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);

                    BitmapImage bmp_img = new BitmapImage();
                    bmp_img.BeginInit();
                    bmp_img.CacheOption = BitmapCacheOption.OnLoad;
                    bmp_img.StreamSource = strimg;
                    bmp_img.EndInit();

                    image.Source = bmp_img;
                }
                catch (System.Exception e)
                {
                    // Every failure, not only a missing file, is logged with this message and the
                    // exception text.
                    TestHelper.OutputErrorMsg(string.Format("找不到指定的文件:{0}{1}", uri.LocalPath, e.Message), true);
                }
                finally
                {
                    if (strimg != null)
                    {
                        strimg.Close();
                    }
                }
            }

            return image;
        }

        /// <summary>
        /// 从uri创建WPF image控件
        /// 如果格式为ico，则可以读取指定大小的图标，（如果未发现指定大小图标，则读取第一个图标）
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public static Image MakeIconByUri(Uri uri, int nSize)
        {
            // Unlike in MakeImageByUri, the control is created only once a frame is chosen, so
            // failures and icons without frames return null.
            Image image = null;
            if (uri != null)
            {
                FileStream strimg = null;

                try
                {
                    string file_path = "";
                    if (uri.OriginalString.IndexOf("pack://siteoforigin:,,,", 0, StringComparison.OrdinalIgnoreCase) != -1) //根据相对路径取绝对路径
                    {
                        file_path = UiServices.Path.AppPath + uri.LocalPath.Substring(1);
                    }
                    else
                    {
                        file_path = uri.LocalPath;
                    }

                    strimg = new FileStream(file_path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);

                    BitmapFrame bitmapFrame = null;
                    // The decoder accepts only icon data, so a file in another format fails here
                    // and ends in the catch with a null result.
                    IconBitmapDecoder ibd = new IconBitmapDecoder(strimg, BitmapCreateOptions.DelayCreation, BitmapCacheOption.OnLoad);
                    for (int i = 0; i < ibd.Frames.Count; i++)
                    {
                        BitmapFrame bf = ibd.Frames[i];

                        if (bf != null)
                        {
                            if (bitmapFrame == null) bitmapFrame = bf;

                            // Only the width is compared. With frames 16, 32 and 48 wide, nSize 32
                            // selects the 32 frame and stops the loop; nSize 24 matches none, so
                            // the first non-null frame (the 16 one) is used below.
                            if (bf.PixelWidth == nSize)
                            {
                                image = new Image();
                                image.Source = bf;
                                break;
                            }
                        }
                    }

                    if (image == null && bitmapFrame != null)  //没有指定大小的，找第一个
                    {
                        image = new Image();
                        image.Source = bitmapFrame;
                    }
                }
                catch (System.Exception e)
                {
                    TestHelper.OutputErrorMsg(string.Format("找不到指定的文件:{0}{1}", uri.LocalPath, e.Message), true);
                }
                finally
                {
                    if (strimg != null)
                    {
                        strimg.Close();
                    }
                }
            }

            return image;
        }


        /// <summary>
        /// 从uri创建WPF ImageSource
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public static ImageSource MakeImageSourceByUri(Uri uri)
        {
            BitmapImage image = null;
            if (uri != null)
            {
                FileStream strimg = null;

                try
                {
                    string file_path = "";
                    if (uri.OriginalString.IndexOf("pack://siteoforigin:,,,", 0, StringComparison.OrdinalIgnoreCase) != -1) //根据相对路径取绝对路径
                    {
                        file_path = UiServices.Path.AppPath + uri.LocalPath.Substring(1);
                    }
                    else
                    {
                        file_path = uri.LocalPath;
                    }

                    // A missing file returns null without logging, unlike the failures caught
                    // below.
                    if (!File.Exists(file_path)) return image;

                    // The file is copied fully into memory and closed at once, so the bitmap never
                    // holds the file. The cast to int limits this to files below 2 GB.
                    BinaryReader reader = new BinaryReader(File.Open(file_path, FileMode.Open, FileAccess.Read, FileShare.Read));
                    FileInfo fileInfo = new FileInfo(file_path);
                    byte[] buffer = reader.ReadBytes((int)fileInfo.Length);
                    reader.Close();

                    image = new BitmapImage();
                    image.BeginInit();
                    // The MemoryStream stays open as the StreamSource, since no OnLoad cache
                    // option is set and the bitmap may still read from it after EndInit.
                    image.StreamSource = new MemoryStream(buffer);
                    image.EndInit();

                    return image;
                }
                catch (System.Exception e)
                {
                    TestHelper.OutputErrorMsg(string.Format("找不到指定的文件:{0}{1}", uri.LocalPath, e.Message), true);
                }
                finally
                {
                    if (strimg != null)
                    {
                        strimg.Close();
                    }
                }
            }

            return image;
        }
    }
}
