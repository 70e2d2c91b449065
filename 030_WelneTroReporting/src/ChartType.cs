namespace WelneTro.Reporting
{
    /// <summary>
    /// Types of table to display the chart.
    /// </summary>
    public enum ChartType
    {
        //Table mode
        Table,
        //Clustered column chart
        ClusteredColumn,
        //Clustered bar chart
        ClusteredBar,
        //Pie chart
        Pie,
        //Spline chart
        Spline,
        //Temperature curve
        Temperature,
        //Air pressure curve
        AirPresure,
        //UPS curve
        Ups,
        //Humidity curve
        Humidity,
        //Wind speed curve
        WindSpeed,
    }
}
