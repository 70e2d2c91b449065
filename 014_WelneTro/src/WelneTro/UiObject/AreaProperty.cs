namespace WelneTro.UiObject
{
    /// <summary>
    /// Property ids of areas (see UiNameObject.GetObjectPropertyEnum); no caller names one.
    /// </summary>
    public enum AreaProperty
    {
    }

    /// <summary>
    /// Property ids of area groups; no caller names one.
    /// </summary>
    public enum AreaGroupProperty
    {
    }
}
