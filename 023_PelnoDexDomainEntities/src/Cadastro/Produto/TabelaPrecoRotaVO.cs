/*
 * Links a TabelaPrecoVO to a ClienteRotaVO; both references are composite key parts, so the pair
 * of table and route codes identifies each row.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
    [Table(Name = "TbCad_TabelaPrecoRota", Description = "Tabela de Rotas de Tabela de Preços")]
    public class TabelaPrecoRotaVO : PelnoDexEntity
    {
        /// <summary>
        /// Neither side carries an IsNullable flag, so both references are required.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cTabelaPreco", ForeignKey = "cTabelaPreco", Description = "Código da Tabela")]
        public TabelaPrecoVO TabelaPreco { get; set; }

        [CompositeKeyPart]
        [BelongsTo(Name = "cClienteRota", ForeignKey = "cClienteRota", Description = "Código da Rota")]
        public ClienteRotaVO Rota { get; set; }
    }
}
