/*
 * Chooses the ItemDisplayer subclass by the argument types: a UiNameObject gives
 * ItemNameObjectDisplayer, a string ItemStringDisplayer, a class ID with a name
 * ItemClassIdAndNameDisplayer, and an int ItemReaderDisplayer. Outside this assembly it is the
 * route to the subclasses whose constructors shown here are internal.
 */
namespace WelneTro.Common
{
    using WelneTro.UiObject;

    public static class ItemDisplayerBuilder
    {
        public static ItemDisplayer CreateItemDisplayer(UiNameObject nameObject, bool toSetNameObject = false)
        {
            return new ItemNameObjectDisplayer(nameObject, toSetNameObject);
        }

        public static ItemDisplayer CreateItemDisplayer(string displayText)
        {
            return new ItemStringDisplayer(displayText);
        }

        /// <summary>
        /// Same as the overload below with id 0.
        /// </summary>
        public static ItemDisplayer CreateItemDisplayer(UiClassID uiClassId, string uiName)
        {
            return new ItemClassIdAndNameDisplayer(uiClassId, uiName, 0);
        }

        public static ItemDisplayer CreateItemDisplayer(UiClassID uiClassId, string uiName, int id)
        {
            return new ItemClassIdAndNameDisplayer(uiClassId, uiName, id);
        }

        public static ItemDisplayer CreateItemDisplayer(int readerIndex)
        {
            return new ItemReaderDisplayer(readerIndex);
        }
    }
}
