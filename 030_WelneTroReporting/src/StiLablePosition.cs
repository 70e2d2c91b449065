namespace WelneTro.Reporting
{
    /// <summary>
    /// Location of variable to put in pie chart.
    /// </summary>
    public enum StiLablePosition
    {
        /// <summary>
        /// Label placement choices for pie chart slices.
        /// </summary>
        Center,

        OutSide,

        Right,

        Left,
    }
}
