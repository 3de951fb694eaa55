/*
 * Carries where an XML file was written, for a company number and model, along with an optional
 * stream of its content.
 */
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using System.IO;

namespace PelnoDex.Business.Operacoes.NotaFiscal
{
    public class GravarDiscoXMLResult
    {
        /// <summary>
        /// Stream is settable after construction, while the other four values are fixed by the
        /// constructor.
        /// </summary>
        public Stream Stream { get; set; }

        public readonly int Empresa;
        public readonly string Modelo;
        public readonly string FilePath;
        public readonly string RelativeFolder;
        public GravarDiscoXMLResult(int empresa, string modelo, string filePath, string relativeFolder)
        {
            Empresa = empresa;
            Modelo = modelo;
            FilePath = filePath;
            RelativeFolder = relativeFolder;
        }
    }
}
