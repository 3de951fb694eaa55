// Stand-in for FastReport's global settings: where report images are looked up and whether progress and
// timing are shown while preparing.
namespace FastReport.Utils
{
    public static class Config
    {
        public static ReportSettings ReportSettings { get; } = new ReportSettings();
    }

    public class ReportSettings
    {
        public string ImageLocationRoot { get; set; }

        public bool ShowProgress { get; set; } = true;

        public bool ShowPerformance { get; set; }
    }
}
