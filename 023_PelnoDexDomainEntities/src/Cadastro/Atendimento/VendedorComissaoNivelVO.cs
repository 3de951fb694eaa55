/*
 * Defines one level of a seller commission in TbCad_VendedorComissaoNivel: a description, a value
 * and the commission percentage for that level.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.Atendimento
{
	[Table(Name = "TbCad_VendedorComissaoNivel", Description = "Tabela de Cadastro de Nível de Comissão de Vendedor")]
	public class VendedorComissaoNivelVO : PelnoDexEntity
	{
		[IncrementalKey]
		[Column(Name = "cVendedorComissaoNivel", Header = "Código", Description = "Código do Nível da Comissão de Vendedor")]
		public double? Id { get; set; }

		[BelongsTo(Name = "cVendedorComissao", ForeignKey = "cVendedorComissao")]
		public VendedorComissaoVO VendedorComissao { get; set; }

		[Column(Name = "Descricao" , Header = "Descrição", Description= "Descrição do Nível")]
		public string Descricao { get; set; }

		/// <summary>
		/// Valor is a plain decimal, so a new instance holds 0 until it is assigned.
		/// </summary>
		[Column(Name = "Valor" , Header = "Valor" , Description = "Valor do Nível", IsNullable = true)]
		public decimal Valor { get; set; }

		/// <summary>
		/// The header marks Comissao as a percentage.
		/// </summary>
		[Column(Name = "Comissao" , Header = "Comissão(%)", Description = "Percentual de Comissão do Nível")]
		public decimal Comissao { get; set; }

		#region VOBase

		public override string DefaultText
		{
			get
			{
                // Returns Descricao, or base.DefaultText when Descricao is null.
                return this.Descricao ?? base.DefaultText;
			}
		}

		#endregion
	}
}
