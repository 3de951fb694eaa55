/*
 * Holds the buyer identification attached to a sale in the VendasECF table: document number, name,
 * address, contact and municipality code. The row is linked to its sale through Venda, which is
 * marked as part of a composite key.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Operacao.Venda
{
    [Table(Name = "VendasECF")]
    public class VendaEcfVO : SafeEntity
    {
        /// <summary>
        /// Venda maps to the column Codigo and is flagged as a composite key part. It is a plain
        /// double, so it can never be null.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "Codigo", Header = "Venda")]
        public double Venda { get; set; }
        /// <summary>
        /// A single 50-character column holds either a CPF or a CNPJ, formatted or not.
        /// </summary>
        [Column(Name = "CPF", Header = "CPF", Length = 50)]
        public string CpfCnpj { get; set; }
        [Column(Name = "Descricao", Header = "Nome", Length = 120)]
        public string NomeRazao { get; set; }
        [Column(Name = "Endereco", Header = "Endereco", Length = 200)]
        public string Endereco { get; set; }
        [Column(Name = "Bairro", Header = "Bairro", Length = 100)]
        public string Bairro { get; set; }
        [Column(Name = "Numero", Header = "Número", Length = 100)]
        public string Numero { get; set; }
        [Column(Name = "Perimetro", Header = "Perímetro", Length = 100)]
        public string Perimetro { get; set; }
        /// <summary>
        /// The IBGE municipality code is a nullable double, not text.
        /// </summary>
        [Column(Name = "IBGECidade", Header = "Município IBGE")]
        public double? IBGECidade { get; set; }
        /// <summary>
        /// UF declares no Length, unlike the other text columns here.
        /// </summary>
        [Column(Name = "UF", Header = "UF")]
        public string UF { get; set; }
        [Column(Name = "CEP", Header = "CEP", Length = 10)]
        public string CEP { get; set; }
        [Column(Name = "Fone", Header = "Fone", Length = 60)]
        public string Fone { get; set; }
        [Column(Name = "Email", Header = "E-mail", Length = 600)]
        public string Email { get; set; }
    }
}
