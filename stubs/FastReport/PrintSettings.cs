// Stand-in for FastReport's PrintSettings: the printer a report is printed to.
namespace FastReport
{
    public class PrintSettings
    {
        /// <summary>
        /// The printer's path; here a file the prepared pages are written to as text.
        /// </summary>
        public string Printer { get; set; }

        public bool ShowDialog { get; set; } = true;
    }
}
