// Stand-in for the CUPS print server (cupsd) that Mono's printing reaches through libcups: one
// printer, answered over IPP on localhost (the client finds it through the environment variable
// CUPS_SERVER=127.0.0.1:port), its PPD served, and the documents of the jobs it receives kept.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace Cups
{
    public class CupsServer : IDisposable
    {
        public const int PortaPadrao = 6310;

        /// <summary>
        /// The one printer, also the default one.
        /// </summary>
        public const string Impressora = "PDV";

        private const byte GrupoOperacao = 0x01, GrupoTrabalho = 0x02, FimAtributos = 0x03, GrupoImpressora = 0x04;
        private const byte Inteiro = 0x21, Booleano = 0x22, Enumeracao = 0x23, Texto = 0x41, Nome = 0x42, Palavra = 0x44, Uri = 0x45, Charset = 0x47, Idioma = 0x48;

        private readonly HttpListener listener = new HttpListener();
        private readonly string pasta;
        private readonly object sync = new object();

        public string Url { get; }

        /// <summary>
        /// The documents printed, in the order their jobs were made (PostScript, as the client
        /// sends them).
        /// </summary>
        public List<byte[]> Trabalhos { get; } = new List<byte[]>();

        /// <summary>
        /// The server on the port; with a folder, each job's document is also written there.
        /// </summary>
        public CupsServer(int porta = PortaPadrao, string pasta = null)
        {
            this.pasta = pasta;
            Url = $"http://127.0.0.1:{porta}/";
            listener.Prefixes.Add(Url);
            // libcups names this machine localhost in its requests.
            listener.Prefixes.Add($"http://localhost:{porta}/");
            listener.Start();
            new Thread(Loop) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext contexto;
                try
                {
                    contexto = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Atender(contexto));
            }
        }

        private void Atender(HttpListenerContext contexto)
        {
            using (var resposta = contexto.Response)
            {
                // Each request on a connection of its own, so no client keeps one to a server
                // that has stopped.
                resposta.KeepAlive = false;
                byte[] corpo;
                if (contexto.Request.HttpMethod == "GET" && contexto.Request.Url.AbsolutePath == $"/printers/{Impressora}.ppd")
                {
                    resposta.ContentType = "text/plain";
                    corpo = Encoding.ASCII.GetBytes(Ppd);
                }
                else if (contexto.Request.HttpMethod == "POST")
                {
                    resposta.ContentType = "application/ipp";
                    corpo = Ipp(contexto.Request.InputStream, contexto.Request.Url.Authority);
                }
                else
                {
                    resposta.StatusCode = 404;
                    corpo = new byte[0];
                }
                resposta.ContentLength64 = corpo.Length;
                resposta.OutputStream.Write(corpo, 0, corpo.Length);
            }
        }

        /// <summary>
        /// An IPP request answered: the printer's attributes for the printer list, the default
        /// printer and the printer's own query; a job number for a job made, and the document of
        /// a print or send-document request kept under that job.
        /// </summary>
        private byte[] Ipp(Stream entrada, string autoridade)
        {
            var pedido = new MemoryStream();
            entrada.CopyTo(pedido);
            var dados = pedido.ToArray();

            var operacao = (dados[2] << 8) | dados[3];
            var idPedido = new byte[4];
            Array.Copy(dados, 4, idPedido, 0, 4);
            var documento = Documento(dados, out var idTrabalho);

            var saida = new MemoryStream();
            saida.Write(new byte[] { 2, 0, 0, 0 }, 0, 4);
            saida.Write(idPedido, 0, 4);
            saida.WriteByte(GrupoOperacao);
            Atributo(saida, Charset, "attributes-charset", "utf-8");
            Atributo(saida, Idioma, "attributes-natural-language", "en");

            switch (operacao)
            {
                case 0x000B: // Get-Printer-Attributes
                case 0x4001: // CUPS-Get-Default
                case 0x4002: // CUPS-Get-Printers
                    saida.WriteByte(GrupoImpressora);
                    Atributo(saida, Nome, "printer-name", Impressora);
                    Atributo(saida, Uri, "printer-uri-supported", $"ipp://{autoridade}/printers/{Impressora}");
                    Atributo(saida, Uri, "device-uri", "file:///dev/null");
                    Atributo(saida, Enumeracao, "printer-type", 0x0004);
                    Atributo(saida, Enumeracao, "printer-state", 3);
                    Atributo(saida, Palavra, "printer-state-reasons", "none");
                    Atributo(saida, Booleano, "printer-is-accepting-jobs", 1);
                    Atributo(saida, Texto, "printer-info", Impressora);
                    Atributo(saida, Texto, "printer-make-and-model", Impressora);
                    Atributo(saida, Texto, "printer-location", string.Empty);
                    break;
                case 0x0002: // Print-Job
                case 0x0005: // Create-Job
                case 0x0006: // Send-Document
                    lock (sync)
                    {
                        if (operacao != 0x0006 || idTrabalho == 0)
                        {
                            Trabalhos.Add(new byte[0]);
                            idTrabalho = Trabalhos.Count;
                        }
                        if (documento.Length > 0)
                        {
                            var anterior = Trabalhos[idTrabalho - 1];
                            var junto = new byte[anterior.Length + documento.Length];
                            anterior.CopyTo(junto, 0);
                            documento.CopyTo(junto, anterior.Length);
                            Trabalhos[idTrabalho - 1] = junto;
                            if (pasta != null)
                            {
                                Directory.CreateDirectory(pasta);
                                File.WriteAllBytes(Path.Combine(pasta, $"{idTrabalho}.ps"), junto);
                            }
                        }
                    }
                    saida.WriteByte(GrupoTrabalho);
                    Atributo(saida, Inteiro, "job-id", idTrabalho);
                    Atributo(saida, Enumeracao, "job-state", documento.Length > 0 ? 9 : 3);
                    break;
            }

            saida.WriteByte(FimAtributos);
            return saida.ToArray();
        }

        /// <summary>
        /// The data after the attributes (the document), and the job-id the request names (0 when
        /// none).
        /// </summary>
        private static byte[] Documento(byte[] dados, out int idTrabalho)
        {
            idTrabalho = 0;
            var i = 8;
            while (i < dados.Length)
            {
                var etiqueta = dados[i++];
                if (etiqueta == FimAtributos)
                    break;
                if (etiqueta < 0x10)
                    continue;
                var tamanhoNome = (dados[i] << 8) | dados[i + 1];
                var nome = Encoding.ASCII.GetString(dados, i + 2, tamanhoNome);
                i += 2 + tamanhoNome;
                var tamanhoValor = (dados[i] << 8) | dados[i + 1];
                if (nome == "job-id" && tamanhoValor == 4)
                    idTrabalho = (dados[i + 2] << 24) | (dados[i + 3] << 16) | (dados[i + 4] << 8) | dados[i + 5];
                i += 2 + tamanhoValor;
            }
            var documento = new byte[Math.Max(0, dados.Length - i)];
            Array.Copy(dados, i, documento, 0, documento.Length);
            return documento;
        }

        private static void Atributo(Stream saida, byte tipo, string nome, string valor)
            => Atributo(saida, tipo, nome, Encoding.UTF8.GetBytes(valor));

        private static void Atributo(Stream saida, byte tipo, string nome, int valor)
            => Atributo(saida, tipo, nome, tipo == Booleano ? new[] { (byte)valor } : new[] { (byte)(valor >> 24), (byte)(valor >> 16), (byte)(valor >> 8), (byte)valor });

        private static void Atributo(Stream saida, byte tipo, string nome, byte[] valor)
        {
            var bytesNome = Encoding.ASCII.GetBytes(nome);
            saida.WriteByte(tipo);
            saida.WriteByte((byte)(bytesNome.Length >> 8));
            saida.WriteByte((byte)bytesNome.Length);
            saida.Write(bytesNome, 0, bytesNome.Length);
            saida.WriteByte((byte)(valor.Length >> 8));
            saida.WriteByte((byte)valor.Length);
            saida.Write(valor, 0, valor.Length);
        }

        /// <summary>
        /// The printer's description: a PostScript printer of A4 pages at 203 dpi.
        /// </summary>
        private const string Ppd = @"*PPD-Adobe: ""4.3""
*FormatVersion: ""4.3""
*FileVersion: ""1.0""
*LanguageVersion: English
*LanguageEncoding: ISOLatin1
*PCFileName: ""PDV.PPD""
*Manufacturer: ""Generic""
*Product: ""(PDV)""
*ModelName: ""PDV""
*ShortNickName: ""PDV""
*NickName: ""PDV""
*PSVersion: ""(3010.000) 0""
*LanguageLevel: ""3""
*ColorDevice: False
*DefaultColorSpace: Gray
*FileSystem: False
*Throughput: ""1""
*LandscapeOrientation: Plus90
*TTRasterizer: Type42
*OpenUI *PageSize/Page Size: PickOne
*DefaultPageSize: A4
*PageSize A4/A4: ""<</PageSize[595 842]>>setpagedevice""
*CloseUI: *PageSize
*OpenUI *PageRegion: PickOne
*DefaultPageRegion: A4
*PageRegion A4/A4: ""<</PageSize[595 842]>>setpagedevice""
*CloseUI: *PageRegion
*DefaultImageableArea: A4
*ImageableArea A4/A4: ""0 0 595 842""
*DefaultPaperDimension: A4
*PaperDimension A4/A4: ""595 842""
*DefaultResolution: 203dpi
";
    }
}
