/*
 * Holds the price-lookup configuration as a mapped row with an incremental key and an active flag,
 * and no logic of its own.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
    [Table(Name = "TbCad_BuscaPreco", Description = "Tabela de Configuração de Busca Preço")]
    public class BuscaPrecoVO : PelnoDexEntity
    {
        /// <summary>
        /// The key column declares a default of 1, and IsAtivo declares a default of false.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cBuscaPreco", Header = "Código", Default = 1)]
        public double? Id { get; set; }

        /// <summary>
        /// Verifica se o busca preço está ativo
        /// </summary>
        [Column(Name = "IsAtivo", Header = "Ativo?", Default = false)]
        public bool IsAtivo { get; set; }
    }
}
