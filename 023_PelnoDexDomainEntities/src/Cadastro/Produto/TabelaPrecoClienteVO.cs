/*
 * Links a TabelaPrecoVO to a ClienteVO; both references are composite key parts, so the pair of
 * table and client codes identifies each row.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
    [Table(Name = "TbCad_TabelaPrecoCliente", Description = "Tabela de Clientes de Tabela de Preços")]
    public class TabelaPrecoClienteVO : PelnoDexEntity
    {
        /// <summary>
        /// Neither side carries an IsNullable flag, so both references are required.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cTabelaPreco", ForeignKey = "cTabelaPreco", Description = "Código da Tabela")]
        public TabelaPrecoVO TabelaPreco { get; set; }

        [CompositeKeyPart]
        [BelongsTo(Name = "cCliente", ForeignKey = "cCliente", Description = "Código do Cliente")]
        public ClienteVO Cliente { get; set; }
    }
}
