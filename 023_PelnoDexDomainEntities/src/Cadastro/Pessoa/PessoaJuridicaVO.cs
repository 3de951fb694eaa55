/*
 * Maps the legal-entity extension of a person: the row is keyed by its link to the person record
 * (cPessoa, a composite key part) and adds municipal registration, SUFRAMA number, founding date,
 * tax-office status and main CNAE activity, all nullable. Name and identifier come from the linked
 * person, both in the display text and in the display expression list.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.Pessoa
{
	[TableAttribute(Name = "TbCad_PessoaJuridica", Description = "Cadastro de Pessoas Jurídicas")]
    public class PessoaJuridicaVO : PelnoDexEntity
    {
        #region Atributos de Chaves
        /// <summary>
        /// Código da Cliente
        /// </summary>
        [CompositeKeyPart()]
        [BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa", Description = "Código da Cliente", Lazy = true)]
        public PessoaVO Pessoa { get; set; }
        #endregion

        #region Atributos
        /// <summary>
        /// Inscrição Municipal da Pessoa Jurídica
        /// </summary>
        [Column(Name = "IM", Header = "Inscrição Municipal", Description = "Inscrição Municipal da Pessoa Jurídica", IsNullable = true)]
        public string InscricaoMunicipal { get; set; }

        /// <summary>
        /// SUFRAMA - Superintendência da Zona Franca de Manaus
        /// </summary>
        [Column(Name = "SUFRAMA", Header = "SUFRAMA", Description = "SUFRAMA - Superintendência da Zona Franca de Manaus", IsNullable = true, Length = 14)]
        public string Suframa { get; set; }

        /// <summary>
        /// Data de Fundação
        /// </summary>
        [Column(Name = "DataFundacao", Header = "Data Fundação", Description = "Data de Fundação", IsNullable = true)]
        public DateTime? DataFundacao { get; set; }

        /// <summary>
        /// Situação na Receita Federal
        /// </summary>
        [Column(Name = "SituacaoReceita", Header = "Situação na Receita?", Description = "Situação na Receita Federal", IsNullable = true)]
        public string SituacaoReceita { get; set; }

        /// <summary>
        /// Atividade principal do pessoa jurídica - CNAE
        /// </summary>
        [Column(Name = "CnaePrincipal", IsNullable = true)]
        public string CnaePrincipal { get; set; }

		#endregion

		#region Boas Práticas

		public override string DefaultText
		{
			// Requires Pessoa to be set: with Pessoa null this getter throws
			// NullReferenceException; otherwise it returns the linked person's NomeRazao.
			get { return this.Pessoa.NomeRazao; }
		}

		public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
		{
			get
			{
				// Both expressions walk through Pessoa, so evaluating them also needs Pessoa set;
				// they yield the person's Id and NomeRazao rather than columns of this table.
				PessoaJuridicaVO entityInstance = this;
				return ExpressionList.New(
				() => entityInstance.Pessoa.Id,
				() => entityInstance.Pessoa.NomeRazao);
			}
		}

		#endregion
	}
}
