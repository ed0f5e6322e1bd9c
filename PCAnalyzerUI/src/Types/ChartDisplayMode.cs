namespace PCAnalyzerUI.Types
{
    /// <summary>
    /// What the usage chart shows: CPU, memory or disk I/O.
    /// </summary>
    public enum ChartDisplayMode
    {
        CPU,
        MEM,
        DIO
    }
}
