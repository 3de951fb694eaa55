using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Domain.Entities.Cadastro.Financeiro
{
    /// <summary>
    ///     Tabela: TbCad_FinanceiroTesouraria
    ///     Engine: InnoDB
    ///     Schema: PUBLIC
    ///     Descricao: Tabela de Cadastro de Tesouraria
    /// </summary>
    [Table(Name = "TbCad_FinanceiroTesouraria", Description = "Tabela de Cadastro de Tesouraria")]
    public class FinanceiroTesourariaVO : PelnoDexEntity
    {
        #region Properties

        /// <summary>
        ///     Coluna: cTesouraria
        ///     Cabeçalho: Código
        ///     Tamanho: (0,0)
        ///     Nulo:
        ///     Chave:
        ///     Descricao: Código da Tesouraria
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cTesouraria", Header = "Código", Description = "Código da Tesouraria")]
        public double? Id { get; protected set; }

        /// <summary>
        ///     Coluna: cEmpresa
        ///     Cabeçalho: Empresa
        ///     Tamanho: (0,0)
        ///     Nulo: NO
        ///     Chave: FK
        ///     Descricao: Código da Empresa
        /// </summary>
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa", IsNullable = false)]
        public EmpresaVO Empresa { get; set; }

        /// <summary>
        ///     Coluna: Descricao
        ///     Cabeçalho: Descrição
        ///     Tamanho: (60,0)
        ///     Nulo: NO
        ///     Chave:
        ///     Descricao: Descrição da Tesouraria
        /// </summary>
        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição da Tesouraria", IsNullable = false, Length = 60)]
        public string Descricao { get; set; }

        /// <summary>
        ///     Coluna: Ativo
        ///     Cabeçalho: Ativo
        ///     Tamanho: (0,0)
        ///     Nulo:
        ///     Chave:
        ///     Padrao:
        ///     Descricao: Verifica se a Registradora está Ativa
        /// </summary>
        [Index]
        [Column(Name = "Ativo", Header = "Ativo", Description = "Verifica se a Registradora está Ativa", Default = true)]
        public bool Ativo { get; set; }

        #endregion

        /// <summary>
        /// Falls back to the base text when Descricao is null, so an unsaved or partially loaded
        /// treasury still has a display text. An empty string is not null and is returned as it
        /// stands.
        /// </summary>
        public override string DefaultText { get { return Descricao ?? base.DefaultText; } }
        /// <summary>
        /// Lists the members that make up the display text as expressions, so a query can select
        /// just these columns instead of loading the whole row.
        /// </summary>
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // The lambdas capture this local copy of the instance, so each expression reads
                // the members of this entity when it is evaluated.
                var entityInstance = this;
                // Id comes first and Descricao second; keep this order and these members in step
                // with DefaultText if either changes.
                return ExpressionList.New(
                        () => entityInstance.Id,
                        () => entityInstance.Descricao
                );
            }
        }
    }
}
