// Stand-in for FastReport's PDF export options: kept as set; the exported pages are the plain text ones.
namespace FastReport.Export.Pdf
{
    public partial class PDFExport
    {
        public bool EmbeddingFonts { get; set; } = true;
        public bool Background { get; set; } = true;
        public bool PrintOptimized { get; set; } = true;
        public string Title { get; set; }
        public string Author { get; set; }
        public string Subject { get; set; }
        public string Keywords { get; set; }
        public string Creator { get; set; }
        public string Producer { get; set; }
        public bool Outline { get; set; } = true;
        public bool DisplayDocTitle { get; set; } = true;
        public bool HideToolbar { get; set; }
        public bool HideMenubar { get; set; }
        public bool HideWindowUI { get; set; }
        public bool FitWindow { get; set; }
        public bool CenterWindow { get; set; } = true;
        public bool PrintScaling { get; set; }
        public string UserPassword { get; set; }
        public string OwnerPassword { get; set; }
        public bool AllowPrint { get; set; } = true;
        public bool AllowCopy { get; set; } = true;
        public bool AllowModify { get; set; } = true;
        public bool AllowAnnotate { get; set; } = true;
    }
}
