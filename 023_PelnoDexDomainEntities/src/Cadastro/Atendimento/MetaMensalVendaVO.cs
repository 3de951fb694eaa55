/*
 * Holds a company's sales goal Valor for one Mes and Ano in TbCad_MetaMensalVenda, with an
 * optional description.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.Atendimento
{
	[Table(Name = "TbCad_MetaMensalVenda", Description = "Tabela de Cadastro de Meta Mensal de Vendas")]
	public class MetaMensalVendaVO : PelnoDexEntity
	{
		/// <summary>
		/// The setter is protected, so only this class and its subclasses can assign the key.
		/// </summary>
		[IncrementalKey]
		[Column(Name = "cMetaMensalVenda", Header = "Código")]
		public double? Id { get; protected set; }

		[BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa")]
		public EmpresaVO Empresa { get; set; }

		[Column(Name = "Descricao", Header = "Descricao", IsNullable = true)]
		public string Descricao { get; set; }

		/// <summary>
		/// Mes and Ano are plain ints with no range check in this class.
		/// </summary>
		[Column(Name = "Mes", Header = "Mês")]
		public int Mes { get; set; }

		[Column(Name = "Ano", Header = "Ano")]
		public int Ano { get; set; }

		[Column(Name = "Valor", Header = "Valor")]
		public decimal Valor { get; set; }

		#region VOBase

		public override string DefaultText
		{
			get
			{
				// There is no fallback here: a null Descricao, which the column allows, yields a
				// null display text.
				return this.Descricao;
			}
		}

		#endregion
	}
}
