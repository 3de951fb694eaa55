/*
 * Links a TabelaPrecoVO to a UsuarioVO; both references are composite key parts, so the pair of
 * table and user codes identifies each row.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
    [Table(Name = "TbCad_TabelaPrecoUsuario", Description = "Tabela de Usuários de Tabela de Preços")]
    public class TabelaPrecoUsuarioVO : PelnoDexEntity
    {
        /// <summary>
        /// Neither side carries an IsNullable flag, so both references are required.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cTabelaPreco", ForeignKey = "cTabelaPreco", Description = "Código da Tabela")]
        public TabelaPrecoVO TabelaPreco { get; set; }

        [CompositeKeyPart]
        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", Description = "Código do Usuário")]
        public UsuarioVO Usuario { get; set; }
    }
}
