/*
 * Maps an AtendimentoSituacao record to TbCad_AtendimentoSituacao. Each record has a generated
 * numeric key, a description, optional text and font colour strings, and two indexed boolean
 * flags. Descricao supplies the display text, and the expression list exposes Id and then
 * Descricao.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.Atendimento
{
    [Table(
        Name = "TbCad_AtendimentoSituacao",
        Description = "Tabela de Atendimento Situação"
    )]
    public class AtendimentoSituacaoVO : PelnoDexEntity
    {
        #region Propriedades

        [IncrementalKey()]
        [Column(
            Name = "cAtendimentoSituacao",
            Header = "Atendimento Situação",
            Description = "Código do Atendimento Situação"
        )]
        public double? Id { get; set; }

        [Column(
            Name = "Descricao",
            Header = "Descrição"
        )]
        public String Descricao { get; set; }

        /// <summary>
        /// The value is nullable and capped at 9 characters by Length. CorFontHex below has the
        /// same cap.
        /// </summary>
        [Column(
            Name = "CorHex",
            Header = "Cor Hexadecimal",
            IsNullable = true,
            Length = 9
        )]
        public String CorHex { get; set; }

        [Column(
            Name = "CorFontHex",
            Header = "Cor Font Hexadecimal",
            IsNullable = true,
            Length = 9
        )]
        public String CorFontHex { get; set; }

        /// <summary>
        /// Both flags carry Index and default to false, so a row saved without setting them reads
        /// back false.
        /// </summary>
        [Index()]
        [Column(
            Name = "IsTransformarVenda",
            Header = "Transformar em Venda?",
            Default = false
        )]
        public Boolean IsTransformarVenda { get; set; }

        [Index()]
        [Column(
            Name = "IsInativo",
            Header = "Inativo?",
            Default = false
        )]
        public Boolean IsInativo { get; set; }

        #endregion

        #region Metodos

        /// <summary>
        /// The base text is used only when Descricao is null. An empty description is returned
        /// unchanged.
        /// </summary>
        public override String DefaultText => Descricao ?? base.DefaultText;

        public override IEnumerable<Expression<Func<Object>>> DefaultTextExpressions
        {
            get
            {
                // The lambdas capture this local rather than this, so each expression body is a
                // member access on a captured variable that holds the current instance. Id comes
                // first in the list.
                AtendimentoSituacaoVO entityInstance = this;

                return Veltatec.Data.Framework.Criteria.ExpressionList.New<Func<Object>>(
                    () => entityInstance.Id,
                    () => entityInstance.Descricao
                );
            }
        }
        #endregion
    }
}
