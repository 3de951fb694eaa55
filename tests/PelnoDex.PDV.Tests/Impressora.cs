using System;
using System.IO;
using System.Linq;
using Cups;

namespace PelnoDex.PDV.Tests
{
    /// <summary>
    /// The terminal's printer while a test runs: the print server stand-in with its one printer
    /// (the system's default), and the text of the pages the program sent to it, which the
    /// report stand-in keeps (FastReport.TextFolder) since the printer receives them as images.
    /// </summary>
    public sealed class Impressora : IDisposable
    {
        private readonly string pasta = Path.Combine(Path.GetTempPath(), "pdv-impressos-" + Guid.NewGuid().ToString("N"));

        public CupsServer Servidor { get; }

        public Impressora()
        {
            Environment.SetEnvironmentVariable("FastReport.TextFolder", pasta);
            Servidor = new CupsServer(PdvFixture.ImpressoraPorta);
        }

        /// <summary>
        /// The text of every page printed so far, in order.
        /// </summary>
        public string Impresso => Directory.Exists(pasta)
            ? string.Join(Environment.NewLine, Directory.GetFiles(pasta).OrderBy(f => f).Select(File.ReadAllText))
            : string.Empty;

        public void Dispose()
        {
            Servidor.Dispose();
            Environment.SetEnvironmentVariable("FastReport.TextFolder", null);
            if (Directory.Exists(pasta))
                Directory.Delete(pasta, true);
        }
    }
}
