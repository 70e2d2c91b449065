/*
 * Maps numeric intervals to images on a map canvas, and switches the displayed image to the one
 * whose interval contains an incoming value. Each interval is stored as two entries in a sorted
 * dictionary, one under each endpoint. Each entry points at the other endpoint, and both share one
 * MapItemImage. AddCustomizeMotoionData and LoadData fill that dictionary. SetObject parses a
 * value and asks getUpperBound for the nearest endpoint whose interval covers it. It then gives
 * the chosen frames the current frame's placement and redraws. SaveData writes one record per
 * interval, and LoadData reads that layout back and rebuilds the mirrored entries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using System.Windows;
using System.Windows.Media.Imaging;

namespace WelneTro.MapCtrl
{
    /// <summary>
    /// 区间型
    /// </summary>
    public class MapItemInterval : MapCustomizeCell, IMouseAction
    {
        public MapItemInterval(MapCanvas canvas)
            : base(canvas)
        {
            // Keys sort ascending, so Keys.ToArray in SetObject yields endpoints in order; doubles
            // compare exactly, so 1.0 and 1.0000001 are separate endpoints.
            m_DicSortImage = new SortedDictionary<double, ValueCorresponding>();
        }

        /// <summary>
        /// Maps each endpoint to its partner: adding 10..20 stores 10 -&gt; {Value 20, image} and
        /// 20 -&gt; {Value 10, same image}. An endpoint already used by an earlier interval keeps
        /// its first entry.
        /// </summary>
        private SortedDictionary<double, ValueCorresponding> m_DicSortImage { get; set; }

        /// <summary>
        /// 添加区间
        /// </summary>
        public bool AddCustomizeMotoionData(double startValue, double endValue, string uri)
        {
            // An existing start key rejects the whole interval and returns false without opening
            // the file; an existing end key only skips the mirror entry below.
            if (!m_DicSortImage.ContainsKey(startValue))
            {
                Uri u = new Uri(uri);
                // The whole file is read so its first three bytes can be checked against the ASCII
                // GIF signature and, for a GIF, kept as raw bytes.
                FileStream stream = new FileStream(u.LocalPath, FileMode.Open, FileAccess.Read);
                byte[] bcontent = new byte[stream.Length];
                stream.Read(bcontent, 0, bcontent.Length);

                string s = Encoding.ASCII.GetString(bcontent, 0, 3);

                MapItemImage image = new MapItemImage(m_Canvas);

                if (s == "GIF")
                {
                    // The raw bytes are kept so SaveData can write the GIF out unchanged.
                    image.m_GifSourse = bcontent;
                    image.LoadGif(bcontent);
                }
                else
                {
                    stream.Close();

                    BitmapImage bmp = null;
                    bmp = new BitmapImage();
                    bmp.BeginInit();
                    // Non-GIF images are reloaded from the URI, which leaves UriSource set;
                    // SaveData uses UriSource to reread the file by path.
                    bmp.UriSource = new Uri(uri, UriKind.RelativeOrAbsolute);
                    bmp.EndInit();

                    // A still image counts as one frame; SetObject later sets this same field to
                    // the frame count of the list it shows.
                    image.m_iNumberOfLoops = 1;
                    image.DrawImage(bmp);
                }

                ValueCorresponding o = new ValueCorresponding();
                o.Value = endValue;
                o.MapImage = image;

                m_DicSortImage.Add(startValue, o);

                stream.Close();

                // When start equals end, the start entry already exists, so a one-point interval
                // keeps a single entry whose Value equals its key.
                if (!m_DicSortImage.ContainsKey(endValue))
                {
                    o = new ValueCorresponding();
                    o.Value = startValue;
                    o.MapImage = image;

                    m_DicSortImage.Add(endValue, o);
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Parses data as a number and, for the first binding whose property is Invaterval, shows
        /// the frames of the interval containing that number, or the initial frames when none does.
        /// Text that does not parse returns before anything changes.
        /// </summary>
        public override void SetObject(string data)
        {
            if (data == null)
                return;
            foreach (ReflexObject obj in m_CustomizeMotoionData)
            {
                string fileName = data;
                double dValue;
                if (!double.TryParse(fileName, out dValue))
                {
                    return;
                }

                // bvalue is true only when dValue falls inside the interval of the nearest
                // endpoint, and dValue is replaced by that endpoint: with intervals 10..20 and
                // 30..40, 15 yields 10 and true, while 25 yields 20 and false.
                bool bvalue = getUpperBound(m_DicSortImage.Keys.ToArray(), dValue, out dValue);
                if (obj.PropertyName == BindingPropertyEnum.Invaterval)
                {
                    List<MapItemImage.FrameInfo> vList = new List<MapItemImage.FrameInfo>();
                    if (m_DicSortImage.ContainsKey(dValue) && bvalue != false)
                    {
                        vList = m_DicSortImage[dValue].MapImage.m_FrameList;
                    }
                    else
                    {
                        vList = m_InitialFrameInfoList;
                    }

                    // Each target frame takes the current frame's left, top, height and width, so
                    // the switch reads its placement from the frame shown before it.
                    vList.ForEach((frame) =>
                    {
                        frame.m_dShowLeft = m_CurrentParseGifFrame.m_dShowLeft;
                        frame.m_dShowTop = m_CurrentParseGifFrame.m_dShowTop;
                        frame.m_dShowHeight = m_CurrentParseGifFrame.m_dShowHeight;
                        frame.m_dShowWidth = m_CurrentParseGifFrame.m_dShowWidth;
                    });

                    // Playback state is reset before the first frame of the new list becomes
                    // current and the loop count becomes its frame count.
                    m_CurrentParseGifFrame = null;
                    m_iRateTotal = 0;
                    m_iNumberOfLoops = -1;

                    m_CurrentParseGifFrame = vList[0];

                    if (vList != null)
                    {
                        m_iNumberOfLoops = vList.Count;
                    }
                    // Only the first Invaterval binding is handled; the method returns after
                    // redrawing.
                    ReDraw();
                    return;
                }
            }
        }

        /// <summary>
        /// Finds the key nearest testvalue and reports whether testvalue lies between that key and
        /// its partner endpoint, inclusive. An empty key array returns false with testvalue
        /// unchanged; an exact key match returns true at once.
        /// </summary>
        private bool getUpperBound(double[] keys, double testvalue, out double resultValue)
        {
            if (keys.Length == 0)
            {
                resultValue = testvalue;
                return false;
            }

            bool bmax = true;
            int index = 0;
            int indexMax = keys.Length - 1;

            double dValueMax = double.MaxValue;
            double dValueValid = keys[0];

            if (keys.Contains(testvalue))
            {
                resultValue = testvalue;
                return true;
            }

            else
            {
                // Walks inward from both ends, one step from each side per pass, keeping the
                // nearest key seen so far; a later key replaces it only when strictly closer, so
                // ties go to the key met first. For keys 10, 20, 30, 40 and value 25, 20 is kept
                // and 30, at the same distance, is passed over.
                while (index - indexMax <= 0)
                {

                    if (keys[index] == testvalue)
                    {
                        bmax = false;
                        dValueValid = keys[index];

                    }
                    else if (System.Math.Abs(keys[index] - testvalue) < dValueMax)
                    {
                        dValueMax = System.Math.Abs(keys[index] - testvalue);
                        dValueValid = keys[index];
                        index++;
                    }
                    else
                    {
                        index++;
                    }

                    if (keys[indexMax] == testvalue)
                    {
                        bmax = false;
                        dValueValid = keys[indexMax];

                    }
                    else if (System.Math.Abs(keys[indexMax] - testvalue) < dValueMax)
                    {
                        dValueMax = System.Math.Abs(keys[indexMax] - testvalue);
                        dValueValid = keys[indexMax];
                        indexMax--;
                    }
                    else
                    {
                        indexMax--;
                    }

                    if (bmax)
                        continue;

                    resultValue = dValueValid;
                    double maxValue = resultValue > m_DicSortImage[resultValue].Value ? resultValue : m_DicSortImage[resultValue].Value;
                    double minValue = resultValue < m_DicSortImage[resultValue].Value ? resultValue : m_DicSortImage[resultValue].Value;
                    if (maxValue >= testvalue && minValue <= testvalue)
                    {
                        return true;
                    }
                    else
                        break;
                }
                // The nearest key and its partner can bound the interval in either order, so the
                // larger and smaller are taken before the inclusive range check.
                resultValue = dValueValid;
                double maxM = resultValue > m_DicSortImage[resultValue].Value ? resultValue : m_DicSortImage[resultValue].Value;
                double minM = resultValue < m_DicSortImage[resultValue].Value ? resultValue : m_DicSortImage[resultValue].Value;
                if (maxM >= testvalue && minM <= testvalue)
                {
                    return true;
                }
                return false;
            }
        }

        public override void SaveData(object sender, MemoryStream stream)
        {
            MemoryStream bodyStream = new MemoryStream();

            // The header word is the canvas show model for this type with bit 0x8000000 set;
            // LoadData skips these first four bytes.
            byte[] bcontent = BitConverter.GetBytes((int)m_Canvas.CanvasMapItemManage.GetShowModel(GetType()) | 0x8000000);
            bodyStream.Write(bcontent, 0, bcontent.Length);

            // Each interval takes up to two entries, so the count is the number of records
            // written, one per interval.
            bcontent = BitConverter.GetBytes(m_DicSortImage.Count(e => IsSavedEntry(e)));
            bodyStream.Write(bcontent, 0, bcontent.Length);

            int ik = 0;
            foreach (KeyValuePair<double, ValueCorresponding> kvp in m_DicSortImage)
            {
                // Only one entry per interval is written, one record per interval.
                // LoadData rebuilds the mirrored entry.
                if (IsSavedEntry(kvp))
                {
                    // Record layout: key double, partner double, a 4-byte length, then the image
                    // bytes; LoadData reads these as 8, 8 and 4 bytes, 20 bytes before the image.
                    bcontent = BitConverter.GetBytes(kvp.Key);
                    bodyStream.Write(bcontent, 0, bcontent.Length);

                    bcontent = BitConverter.GetBytes(kvp.Value.Value);
                    bodyStream.Write(bcontent, 0, bcontent.Length);

                    bcontent = kvp.Value.MapImage.m_GifSourse;

                    // Without raw GIF bytes, the image is read back from the current frame's
                    // bitmap. It comes from its file when loaded by URI, otherwise from its source
                    // stream rewound to the start; a missing bitmap writes a zero length.
                    if (bcontent == null)
                    {
                        StreamReader bw = null;

                        BitmapImage bmg = (BitmapImage)kvp.Value.MapImage.m_CurrentParseGifFrame.m_Source;

                        if (bmg == null)
                        {
                            bw = new StreamReader(Stream.Null);
                            bcontent = new byte[0];
                        }
                        else
                        {
                            if (bmg.UriSource != null)
                            {// 文件路径
                                bw = new StreamReader(bmg.UriSource.LocalPath);
                            }
                            else
                            {// Bitmap or gdi 
                                bw = new StreamReader(bmg.StreamSource);
                                bw.BaseStream.Seek(0, SeekOrigin.Begin);
                            }

                            bcontent = new byte[bw.BaseStream.Length];
                            bw.BaseStream.Seek(0, SeekOrigin.Begin);
                            bw.BaseStream.Read(bcontent, 0, bcontent.Length);
                        }
                    }

                    byte[] len = BitConverter.GetBytes(bcontent.Length);
                    bodyStream.Write(len, 0, len.Length);
                    bodyStream.Write(bcontent, 0, bcontent.Length);
                }
                ik++;
            }

            // The base class appends its own data to the body, after the interval records.
            base.SaveData(sender, bodyStream);

            {
                // The outer stream gets the body length as an 8-byte long, since
                // MemoryStream.Length is a long, followed by the body bytes.
                byte[] len = BitConverter.GetBytes(bodyStream.Length);
                stream.Write(len, 0, len.Length);
                stream.Write(bodyStream.ToArray(), 0, (Int32)bodyStream.Length);
            }

        }

        /// <summary>
        /// An entry is written when it is the lower endpoint, or when no partner entry points back
        /// at it. For 10 -&gt; 20 and 20 -&gt; 10, only 10 is written; a one-point interval, whose
        /// Value equals its key, is written too.
        /// </summary>
        private bool IsSavedEntry(KeyValuePair<double, ValueCorresponding> kvp)
        {
            ValueCorresponding mirror;
            return kvp.Key <= kvp.Value.Value
                || !m_DicSortImage.TryGetValue(kvp.Value.Value, out mirror)
                || mirror.Value != kvp.Key;
        }

        /// <summary>
        /// Reads the body layout SaveData builds, starting after the 4-byte header word, and
        /// returns false as soon as a count or length would run past the end of bytes.
        /// </summary>
        public override bool LoadData(byte[] bytes, bool isVersion = false)
        {
            int start = 4;

            int count = BitConverter.ToInt32(bytes, start);
            start += 4;
            // Every record needs at least 20 bytes, two doubles and a length, so a larger count
            // cannot fit: 50 remaining bytes allow at most 2 records.
            if (count < 0 || count > (bytes.Length - start) / 20)
                return false;
            for (int i = 0; i < count; i++)
            {
                if (bytes.Length - start < 20)
                    return false;
                double key = BitConverter.ToDouble(bytes, start);
                start += 8;
                double value = BitConverter.ToDouble(bytes, start);
                start += 8;

                int len = BitConverter.ToInt32(bytes, start);
                start += 4;
                if (len < 0 || len > bytes.Length - start)
                    return false;
                byte[] result = new byte[len];
                Array.Copy(bytes, start, result, 0, result.Length);
                start += len;

                MapItemImage image = new MapItemImage(m_Canvas);
                // A GIF keeps its raw bytes and every frame, as when the interval was added. Any
                // other image becomes a still bitmap.
                if (Encoding.ASCII.GetString(result, 0, 3) == "GIF")
                {
                    image.m_GifSourse = result;
                    image.LoadGif(result);
                }
                else
                {
                    BitmapImage bmg = new BitmapImage();
                    bmg.BeginInit();
                    bmg.StreamSource = new MemoryStream(result);
                    bmg.EndInit();
                    image.AddImage(bmg);
                }
                // Both endpoints must be free; if either is already used, the record is dropped
                // along with the image built for it, whereas AddCustomizeMotoionData checks only
                // the start.
                if (!m_DicSortImage.ContainsKey(key) && !m_DicSortImage.ContainsKey(value))
                {
                    m_DicSortImage.Add(key, new ValueCorresponding() { Value = value, MapImage = image });
                    m_DicSortImage.Add(value, new ValueCorresponding() { Value = key, MapImage = image });
                }
            }

            {
                // The base class data follows as an 8-byte length and that many bytes, which go to
                // base.LoadData together with isVersion.
                if (bytes.Length - start < 8)
                    return false;
                long len = BitConverter.ToInt64(bytes, start);
                start += 8;
                if (len < 0 || len > bytes.Length - start)
                    return false;

                byte[] data = new byte[len];
                Array.Copy(bytes, start, data, 0, data.Length);

                return base.LoadData(data, isVersion);
            }
        }

        /// <summary>
        /// Returns a new, empty instance on the same canvas; intervals and images are not carried
        /// over.
        /// </summary>
        public IMouseAction Clone()
        {
            return new MapItemInterval(m_Canvas);
        }
    }
}
