// Stand-in for FastReport's print settings: the printer a report goes to and whether a dialog asks first.
namespace FastReport
{
    /// <summary>
    /// Where Report.Print sends the report.
    /// </summary>
    public class PrintSettings
    {
        public string Printer { get; set; }

        public bool ShowDialog { get; set; } = true;

        public int Copies { get; set; } = 1;
    }
}
