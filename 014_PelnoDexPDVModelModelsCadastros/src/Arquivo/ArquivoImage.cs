using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;
using System;

namespace PelnoDex.PDV.Model.Models.Cadastros.Arquivo
{
    /// <summary>
    /// A stored image file and the record it belongs to (CadastroId: the customer or the product
    /// group), with the checksums of its plain and compressed bytes.
    /// </summary>
    public class ArquivoImage : Entity
    {
        [Column("cArquivo")]
        public double Id { get; set; }
        public byte[] Arquivo { get; set; }
        public string Nome { get; set; }
        public string Checksum { get; set; }
        public string CompressedChecksum { get; set; }
        [Column("cCadastro")]
        public double CadastroId { get; set; }
        public DateTime? DataHoraUltimaAlteracao { get; set; }

        public override string ToString() => this.Nome ?? base.ToString();
    }
}
