using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Operacoes.Arquivo
{
    /// <summary>
    /// The answer to an image request: the current checksum, and the zipped image bytes only when
    /// the checksum the PDV holds differs.
    /// </summary>
    public class ArquivoImageResponse : Entity
    {
        public string Checksum { get; set; }
        public byte[] Imagem { get; set; }
    }
}
