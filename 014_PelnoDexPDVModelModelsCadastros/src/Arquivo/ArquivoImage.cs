using PelnoDex.PDV.Model.Contracts;
using System;

namespace PelnoDex.PDV.Model.Models.Cadastros.Arquivo
{
    /// <summary>
    /// An image stored for a register (customer, product, group), with the checksums that tell whether the PDV holds it already.
    /// </summary>
    public class ArquivoImage : Entity
    {
        public double Id { get; set; }
        public byte[] Arquivo { get; set; }
        public string Nome { get; set; }
        public string Checksum { get; set; }
        public string CompressedChecksum { get; set; }
        public double CadastroId { get; set; }
        public DateTime? DataHoraUltimaAlteracao { get; set; }
    }
}
