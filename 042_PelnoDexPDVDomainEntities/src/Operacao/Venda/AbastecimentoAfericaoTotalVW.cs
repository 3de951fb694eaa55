/*
 * Carries one row of fuel-dispensing check totals: register opening, product and seller ids with
 * their descriptions, a user text and card id, and a total volume and a total price. It has no
 * logic; each property is a plain value whose source column is named in its attribute.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Venda
{
    [Table(Name = "VwOpr_AbastecimentoAfericaoTotal", Description = "Tabela de Totais de Aferições de Abastecimentos")]
    public class AbastecimentoAfericaoTotalVW : PdvEntity
    {
        /// <summary>
        /// The three id properties are double rather than an integer type, so comparing them with
        /// int keys needs a conversion.
        /// </summary>
        [Column(Name = "cRegistradoraAbertura", Header = "Abertura Registradora")]
        public double RegistradoraAberturaId { get; set; }

        [Column(Name = "cProduto", Header = "Produto")]
        public double ProdutoId { get; set; }

        [Column(Name = "ProdutoDescricao", Header = "Descrição do Produto")]
        public string ProdutoDescricao { get; set; }

        [Column(Name = "cVendedor", Header = "Vendedor")]
        public double VendedorId { get; set; }

        [Column(Name = "VendedorDescricao", Header = "Descrição do Vendedor")]
        public string VendedorDescricao { get; set; }

        [Column(Name = "Usuario", Header = "Descrição do Vendedor/Supervisor")]
        public string Usuario { get; set; }

        [Column(Name = "CartaoID", Header = "Cartão ID do Vendedor")]
        public string CartaoID { get; set; }

        /// <summary>
        /// Both totals are decimal and keep exact base-ten amounts, so 0.1 plus 0.2 is exactly 0.3,
        /// unlike the double ids above.
        /// </summary>
        [Column(Name = "VolumeTotal", Header = "Volume Total")]
        public decimal VolumeTotal { get; set; }

        [Column(Name = "PrecoTotal", Header = "Preço Total")]
        public decimal PrecoTotal { get; set; } 
    }
}
