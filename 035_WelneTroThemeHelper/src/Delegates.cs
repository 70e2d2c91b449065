/*
 * Delegate types for blending two channel values, or two RGB triples into one output triple.
 */
namespace WelneTro.Theme.Helper
{
    public delegate double ColorChannelBlendingAlgorithm(double b, double f);
    public delegate void ColorBlendingAlgorithm(byte rb, byte gb, byte bb, byte rf, byte gf, byte bf, out byte rr, out byte gr, out byte br);
}
