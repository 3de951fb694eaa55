// Stand-in for FastReport's export base: writes a report's prepared pages to a stream or a file.
using System;
using System.Collections.Generic;
using System.IO;

namespace FastReport.Export
{
    public abstract class ExportBase : IDisposable
    {
        /// <summary>
        /// Files written by the last export to a file name.
        /// </summary>
        public List<string> GeneratedFiles { get; } = new List<string>();

        /// <summary>
        /// Whether the exported file is shown once written (here no viewer is opened).
        /// </summary>
        public bool OpenAfterExport { get; set; }

        public abstract void Export(Report report, Stream stream);

        public virtual void Export(Report report, string fileName)
        {
            GeneratedFiles.Clear();

            using (var stream = File.Create(fileName))
                report.Export(this, stream);

            GeneratedFiles.Add(fileName);
        }

        public void Dispose()
        {
        }
    }
}
