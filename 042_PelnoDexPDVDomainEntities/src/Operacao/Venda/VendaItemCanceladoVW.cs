/*
 * Maps one row of the cancelled sale item view to properties: when the item was registered and
 * when it was cancelled, who cancelled it, the sale, operator, register and register opening it
 * belongs to, and the product with its quantity and net prices. Table and Column attributes give
 * the source name and each column's name and header. The only logic is the DefaultText text.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Venda
{
    [Table(Name = "VwOpr_VendaItemCancelado", Description = "Tabela de Itens de Venda Cancelados")]
    public class VendaItemCanceladoVW : PdvEntity
	{
		[Column(Name = "Tipo", Header = "Tipo")]
		public int Tipo { get; set; }

		[Column(Name = "TipoDescricao", Header = "Descrição do Tipo")]
		public string TipoDescricao { get; set; }

		[Column(Name = "DataHora", Header = "Data/Hora")]
		public DateTime DataHora { get; set; }

		[Column(Name = "DataHoraCancelamento", Header = "Data/Hora Cancelamento")]
		public DateTime DataHoraCancelamento { get; set; }

		[Column(Name = "UsuarioCancelamento", Header = "Usuário Cancelamento")]
		public string UsuarioCancelamento { get; set; }

		/// <summary>
		/// The sale, operator, register, register opening and product identifiers are all held as
		/// double rather than as integer types.
		/// </summary>
		[Column(Name = "cVenda", Header = "Venda")]
		public double VendaId { get; set; }

		[Column(Name = "cOperador", Header = "Operador")]
		public double OperadorId { get; set; }

		[Column(Name = "cRegistradora", Header = "Registradora")]
		public double RegistradoraId { get; set; }

		[Column(Name = "cRegistradoraAbertura", Header = "Registradora Abertura")]
		public double RegistradoraAberturaId { get; set; }

		[Column(Name = "cProduto", Header = "Produto")]
		public double ProdutoId { get; set; }

		[Column(Name = "ProdutoDescricao", Header = "Descrição")]
		public string ProdutoDescricao { get; set; }
		[Column(Name = "Quantidade", Header = "Quantidade")]
		public decimal Quantidade { get; set; }
		[Column(Name = "PrecoUnitarioLiquido", Header = "Preço Liquido")]
		public decimal PrecoUnitarioLiquido { get; set; }
		[Column(Name = "PrecoTotalLiquido", Header = "Preço Total Liquido")]
		public decimal PrecoTotalLiquido { get; set; }

		public override string DefaultText
		{
			// Joins sale id, product id and description. For example, VendaId 12, ProdutoId 345
			// and "Cafe" give "12 - 345 (Cafe)". A null description leaves empty parentheses,
			// because string.Format writes null as nothing.
			get { return string.Format("{0} - {1} ({2})", this.VendaId, this.ProdutoId, this.ProdutoDescricao); }
		}
	}
}
