/*
 * Pairs an integer value with its text description.
 */
namespace SyvoRo.WorkStation.DeviceManager
{
    class ValueDecriptionRecord
    {
        public int IntValue { get; set; }

        public string ValueDescription { get; set; }
    }
}
