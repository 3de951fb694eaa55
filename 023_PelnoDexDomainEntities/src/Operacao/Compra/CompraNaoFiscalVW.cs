/*
 * Maps the view VwOpr_CompraNaoFiscal, whose SQL is taken from the named resource script, onto the
 * purchase entity. It inherits every column and key of CompraNaoFiscalVO and adds one count
 * column.
 */
#region Usings
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Cadastro.Estoque;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Fornecedor;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Enums.Compra;
using PelnoDex.Domain.Entities.Operacao;
#endregion
namespace PelnoDex.Domain.Entities.Operacao.Compra {
	[Table(Name = "VwOpr_CompraNaoFiscal", Description = "Tabela de Compra Não Fiscal", IsView = true, Resource = "View.VwOpr_CompraNaoFiscal.sql")]
	public class CompraNaoFiscalVW : CompraNaoFiscalVO {

		#region Properties

		/// <summary>
		/// The only column the view adds beyond those inherited from the table mapping.
		/// </summary>
		[Column(Name = "QuantidadeFaturamento", Header = "Quantidade de Faturamento", IsNullable = true)]
		public int QuantidadeFaturamento { get; set; }
		
		#endregion

	}
}
