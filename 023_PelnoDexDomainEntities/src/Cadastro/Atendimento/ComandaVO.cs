/*
 * Maps a comanda to TbCad_Comanda. Each comanda is tied to one EmpresaVO through cEmpresa and has
 * a required description, a required number, and two flags that default to false. Display text is
 * Descricao, or the base text when Descricao is null. The expressions list Id and then Descricao.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Domain.Entities.Cadastro.Atendimento
{
    [Table(
        Name = "TbCad_Comanda",
        Description = "Tabela de Cadastro de Comanda"
    )]
    public class ComandaVO : PelnoDexEntity
    {
        #region Propriedades

        [IncrementalKey()]
        [Column(
            Name = "cComanda",
            Header = "Código",
            Description = "Código do Comanda"
        )]
        public Double? Id { get; set; }

        /// <summary>
        /// The company link is declared with IsNullable = false, so every comanda is expected to
        /// reference an EmpresaVO.
        /// </summary>
        [BelongsTo(
            Name = "cEmpresa",
            ForeignKey = "cEmpresa",
            Description = "Código da Empresa",
            IsNullable = false
        )]
        public EmpresaVO Empresa { get; set; }

        [Column(
            Name = "Descricao",
            Header = "Descrição",
            Description = "Descrição da comanda",
            IsNullable = false
        )]
        public String Descricao { get; set; }

        /// <summary>
        /// Numero is typed as String, so values keep leading zeros and any non-digit characters
        /// exactly as entered.
        /// </summary>
        [Column(
            Name = "Numero",
            Header = "Número",
            IsNullable = false
        )]
        public String Numero { get; set; }

        [Column(
            Name = "IsBloqueado",
            Header = "Bloqueada?",
            Default = false
        )]
        public Boolean IsBloqueado { get; set; }

        [Column(
            Name = "IsEntrega",
            Header = "Entrega?",
            Default = false
        )]
        public Boolean IsEntrega { get; set; }

        #endregion

        #region Metodos

        /// <summary>
        /// The ?? operator falls back only on null. An empty Descricao is shown as is.
        /// </summary>
        public override String DefaultText => Descricao ?? base.DefaultText;

        public override IEnumerable<Expression<Func<Object>>> DefaultTextExpressions
        {
            get
            {
                // Capturing this local makes both expression bodies member accesses on the same
                // captured instance.
                ComandaVO entityInstance = this;

                return Veltatec.Data.Framework.Criteria.ExpressionList.New<Func<Object>>(
                    () => entityInstance.Id,
                    () => entityInstance.Descricao
                );
            }
        }
        #endregion
    }
}
