/*
 * Links a TabelaPrecoVO to a ClienteRegiaoVO; both references are composite key parts, so the pair
 * of table and region codes identifies each row.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
    [Table(Name = "TbCad_TabelaPrecoRegiao", Description = "Tabela de Regiões de Tabela de Preços")]
    public class TabelaPrecoRegiaoVO : PelnoDexEntity
    {
        /// <summary>
        /// Neither side carries an IsNullable flag, so both references are required.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cTabelaPreco", ForeignKey = "cTabelaPreco", Description = "Código da Tabela")]
        public TabelaPrecoVO TabelaPreco { get; set; }

        [CompositeKeyPart]
        [BelongsTo(Name = "cClienteRegiao", ForeignKey = "cClienteRegiao", Description = "Código da Região")]
        public ClienteRegiaoVO Regiao { get; set; }
    }
}
