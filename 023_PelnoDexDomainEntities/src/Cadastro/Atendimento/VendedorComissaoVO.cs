/*
 * Declares a named seller commission for a company in TbCad_VendedorComissao, optionally bounded
 * by DataInicial and DataFinal. VendedorComissaoListaVO and VendedorComissaoNivelVO point back to
 * it to hold its sellers and its levels.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using System;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.Atendimento
{
	[Table(Name = "TbCad_VendedorComissao", Description = "Tabela de Cadastro de Comissão de Vendedor")]
	public class VendedorComissaoVO : PelnoDexEntity
	{
		[IncrementalKey]
		[Column(Name = "cVendedorComissao", Header = "Código", Description = "Código da Comissão de Vendedor")]
		public double? Id { get; set; }

		[BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa")]
		public EmpresaVO Empresa { get; set; }

		/// <summary>
		/// Descricao is declared non-nullable, yet DefaultText below still guards against null, for
		/// example on an instance that has not been filled.
		/// </summary>
		[Column(Name = "Descricao", Header = "Descrição", Description = "Descrição da Comissão", IsNullable = false)]
		public string Descricao { get; set; }

		/// <summary>
		/// Both bounds keep only the date part and may be null. Nothing here checks that
		/// DataInicial comes before DataFinal.
		/// </summary>
		[Column(Name = "DataInicial", Header = "Data Inicial", IsOnlyDatePart = true, IsNullable = true)]
		public DateTime? DataInicial { get; set; }

		[Column(Name = "DataFinal", Header = "Data Final", IsOnlyDatePart = true, IsNullable = true)]
		public DateTime? DataFinal { get; set; }

		#region VOBase

		public override string DefaultText
		{
			get
			{
				return this.Descricao ?? base.DefaultText;
			}
		}

		#endregion
	}
}
