/*
 * Holds a copied value together with the name of the property it was taken from.
 */
namespace SyvoRo.WorkStation.DeviceManager
{
    public class CopyedCellData
    {
        public string PropertyName { get; set; }

        public object CopyedData { get; set; }
    }
}
