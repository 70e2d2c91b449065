// Stand-in for the maker's VCom.Windows library (outside code that can't be had): DeviceModel, the
// named device models the callers compare with. The ids are not in the code: each name is looked up
// in Config\DeviceModel\DeviceModelConfig.xml (DeviceModelManager), -1 when the file lacks it.
namespace VCom.Windows.Common
{
    public static class DeviceModel
    {
        public static int Z5_1_DW
        {
            get { return GetModelId("Z5_1_DW"); }
        }

        public static int GetModelId(string modelName)
        {
            foreach (DeviceModelInfo info in DeviceModelManager.Single.GetDeviceModelList())
            {
                if (info.ModelName == modelName)
                {
                    return info.ModelId;
                }
            }
            return -1;
        }
    }
}
