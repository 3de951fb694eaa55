
namespace PelnoDex.PDV.Model.Models.Operacoes.Arquivo
{
    /// <summary>
    /// A register's image for the PDV: its checksum, and the image when the PDV's copy differs.
    /// </summary>
    public class ArquivoImageResponse
    {
        public string Checksum { get; set; }
        public byte[] Imagem { get; set; }
    }
}
