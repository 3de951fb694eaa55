/*
 * Maps the database table TbOpr_SPEDTabela_4_3_10 as a PelnoDexEntity whose rows hold a product
 * description, optional start and end dates, and PIS and COFINS rates. Each row is identified by a
 * single incremental numeric key. DefaultText shows only the description, while
 * DefaultTextExpressions points at both the key and the description.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Operacao.EFD.Tabelas
{
	/// <summary>
	/// Codigo is a nullable double, so a row that has not been given a key yet has Codigo null.
	/// </summary>
	[Table(Name = "TbOpr_SPEDTabela_4_3_10", Description = "Produtos Sujeitos a Incidência Monofásica da Contribuição Social – Alíquotas Diferenciadas.")]
	public class SPEDTabela_4_3_10VO : PelnoDexEntity
	{
		#region Variáveis Públicas e Propriedades mapeadas de Chave Primária para Banco de dados | Primary Keys
		/// <summary>
		/// Código
		/// </summary>
		[IncrementalKey]
		[Column(Name = "cSPEDTabela_4_3_10", Header = "Código", Description = "Código")]
		public double? Codigo { get; set; }

        #endregion	// Variáveis Públicas e Propriedades mapeadas de Chave Primária para Banco de dados | Primary Keys

        #region Variáveis Públicas e Propriedades Mapeadas de Campos do Banco de dados
        /// <summary>
        /// Descrição
        /// </summary>
        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Produto", IsNullable = false, Length=1000)]
        public string Descricao { get; set; }

 		/// <summary>
		/// Data Início
		/// </summary>
		[Column(Name = "DtInicio", Header = "Data Inicio", Description = "Início de Escrituração", IsNullable = true)]
		public DateTime? DataInicio { get; set; }
		
		/// <summary>
		/// Data Fim
		/// </summary>
		[Column(Name = "DtFim", Header = "Data Fim", Description = "Término de Escrituração", IsNullable = true)]
		public DateTime? DataFim { get; set; }
		
		/// <summary>
		/// Alíquota PIS
		/// </summary>
		[Column(Name = "AliqPis", Header = "Alíquota Pis", Description = "Alíquotas PIS", IsNullable = false)]
		public decimal AliqPis { get; set; }
		
		/// <summary>
		/// Alíquota Cofins
		/// </summary>
		[Column(Name = "AliqCofins", Header = "Aliquota Cofins", Description = "Alíquotas COFINS", IsNullable = false)]
		public decimal AliqCofins { get; set; }
		#endregion	// Variáveis Públicas e Propriedades Mapeadas de Campos do Banco de dados

		#region Propriedade DefaultText

		public override string DefaultText
		{
			get
			{
				// This returns Descricao as stored, so an instance whose description was never set
				// yields null here even though the column is mapped as not nullable.
				return Descricao;
			}
		}

		public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
		{
			get
			{
				// Because this is copied into a local, each lambda below reads its property
				// through the captured variable.
				var entityInstance = this;
				// Codigo comes before Descricao here, whereas DefaultText itself returns only
				// Descricao.
				return ExpressionList.New(
				() => entityInstance.Codigo,
				() => entityInstance.Descricao);
			}
		}

        #endregion  // Propriedade DefaultText
    }
}
