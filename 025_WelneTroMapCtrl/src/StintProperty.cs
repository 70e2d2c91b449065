/*
 * Holds an upper and a lower bound; the constructor takes the maximum first.
 */
using System;

namespace WelneTro.MapCtrl
{
    public struct StintProperty
    {
        public Double MaxValue;//最大
        public Double MinValue;//最小
        public StintProperty(Double maxValue, Double minValue)
        {
            MaxValue = maxValue;
            MinValue = minValue;
        }
    }
}
