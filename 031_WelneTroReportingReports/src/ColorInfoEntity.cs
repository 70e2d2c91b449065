/*
 * Holds a fixed palette of ten colors as a public static array that callers index into; each entry
 * is built from three RGB byte values, so every color is fully opaque.
 */
using System.Drawing;

namespace WelneTro.Reporting.Reports
{
    public class ColorInfoEntity
    {       
        public static Color[] ListColorInfos = new Color[] {
            Color.FromArgb(0x01, 0x88, 0x8c),
            Color.FromArgb(0x00, 0x80, 0x00),
            Color.FromArgb(0xf2, 0x4f, 0x00),
            Color.FromArgb(0xb0, 0x00, 0xb0),
            Color.FromArgb(0x00, 0x00, 0xae),
            Color.FromArgb(0x80, 0x80, 0x00),
            Color.FromArgb(0xed, 0x03, 0x80),
            Color.FromArgb(0x00, 0xff, 0x80),
            Color.FromArgb(0x00, 0x00, 0x00),
            Color.FromArgb(0x7f, 0x7f, 0x7f)        
        };
    }
}
