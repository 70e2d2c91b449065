/*
 * Carries the map item that a tooltip event is about.
 */
namespace WelneTro.MapCtrl
{
    using System;

    public class MapToolTipEventArgs : EventArgs
    {
        public MapItem EventSourse { get; set; }
    }
}
