namespace SyvoRo.DevicePointControl
{
    /// <summary>
    /// The Signal0Type values of a digital point whose output is a pulse.
    /// </summary>
    public enum DigtalPointValueType
    {
        BottomStatus = 3,
        PluseSignal = 4,
    }
}
