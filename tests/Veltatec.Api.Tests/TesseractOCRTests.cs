using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using eDocumentManagement.Web.Tesseract;
using Xunit;

namespace Veltatec.Api.Tests
{
    public class TesseractOCRTests
    {
        [Fact]
        public void TwoOverlappingReadsEachGetTheirOwnText()
        {
            // The engine's stand-in waits, then writes the "image" (a text file) as the text read, to
            // the output named with its backslashes read as Mono reads them.
            var pasta = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ocr-" + Guid.NewGuid().ToString("N"))).FullName;
            var engine = Path.Combine(pasta, "tesseract");
            File.WriteAllText(engine, "#!/bin/sh\nsleep 1\ncat \"$1\" > \"$(printf %s \"$2\" | tr '\\\\' /).txt\"\n");
            Process.Start("chmod", "+x \"" + engine + "\"").WaitForExit();

            var textos = new[] { "PRIMEIRO", "SEGUNDO" };
            var leituras = textos.Select(texto =>
            {
                var imagem = Path.Combine(pasta, texto);
                File.WriteAllText(imagem, texto);
                return Task.Run(() => new TesseractOCR(engine).OCRFromFile(imagem));
            }).ToArray();

            Assert.Equal(textos, leituras.Select(l => l.Result));
        }
    }
}
