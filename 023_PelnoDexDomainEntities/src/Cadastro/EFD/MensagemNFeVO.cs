using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Cadastro.EFD
{
    /// <summary>
    ///     Tabela: TbCad_MensagemNFe
    ///     Schema: PUBLIC
    ///     Descricao: Tabela de Mensagens NFe
    /// </summary>
    [Table(Name = "TbCad_MensagemNFe", Description = "Tabela de Mensagens NFe")]
    public class MensagemNFeVO : PelnoDexEntity
    {
        #region Properties

        /// <summary>
        ///     Coluna: cMensagemNFe
        ///     Cabeçalho: Código
        ///     Tamanho: (0,0)
        ///     Nulo: NO
        ///     Chave: Incremental
        ///     Descricao: Código
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cMensagemNFe", Header = "Código")]
        public double? Id { get; set; }

        /// <summary>
        ///     Coluna: Descricao
        ///     Cabeçalho: Descricao
        ///     Tamanho: (0,0)
        ///     Nulo: NO
        ///     Chave:
        ///     Descricao:
        /// </summary>
        [Column(Name = "Descricao", Header = "Descricao", IsNullable = false)]
        public string Descricao { get; set; }

        /// <summary>
        ///     Coluna: Observacao
        ///     Cabeçalho: Observacao
        ///     Tamanho: (1000,0)
        ///     Nulo: NO
        ///     Chave:
        ///     Descricao: Descrição da mensagem.
        /// </summary>
        [Column(Name = "Observacao", Header = "Observacao", IsNullable = false, Length = 1000)]
        public string Observacao { get; set; }

        #endregion

        /// <summary>
        /// Uses the base text when Descricao is null, so a message without a description still has
        /// a display text.
        /// </summary>
        public override string DefaultText { get { return Descricao ?? base.DefaultText; } }
        /// <summary>
        /// Exposes Id and Descricao as expressions, so lookups can project only these two columns.
        /// </summary>
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // Each lambda reads its member from this captured instance when the expression is
                // compiled or translated.
                var entityInstance = this;
                // Keep this list in line with DefaultText: Descricao is the member shown, and Id
                // identifies the row.
                return ExpressionList.New(
                        () => entityInstance.Id,
                        () => entityInstance.Descricao
                );
            }
        }
    }
}
