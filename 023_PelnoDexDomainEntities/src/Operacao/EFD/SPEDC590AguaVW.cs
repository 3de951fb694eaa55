using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Agua;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Operacao.EFD
{
	/// <summary>
	/// Tabela de Registro SPED C590 Água View
	/// </summary>
	[Table(Name = "VwOpr_SPEDC590Agua", Description = "Tabela de Registro SPED C590 Água", Resource = "View.VwOpr_SPEDC590Agua.sql", IsView = true)]
	public class SPEDC590AguaVW : PelnoDexEntity
	{
		#region Variáveis Públicas e Propriedades mapeadas de Chave Primária para Banco de dados | Primary Keys

		/// <summary>
		/// Nota de Água
		/// </summary>
		[BelongsTo(Name = "Numero", ForeignKey = "Numero", Description = "Nota Fiscal de Entrada")]
		[CompositeKeyPart]
		public NotaFiscalAguaVO NotaFiscalAgua { get; set; }

		/// <summary>
		/// CST ICMS
		/// </summary>
		[BelongsTo(Name = "cCstIcms", ForeignKey = "cCstIcms", Description = "Código do CST ICMS")]
		[CompositeKeyPart]
		public EfdCstIcmsVO CstIcms { get; set; }

		/// <summary>
		/// Cfop
		/// </summary>
		[BelongsTo(Name = "cCfop", ForeignKey = "cCfop", Description = "Código do CFOP")]
		[CompositeKeyPart]
		public EfdCfopVO Cfop { get; set; }

		/// <summary>
		/// Percentual de ICMS
		/// </summary>
		[Column(Name = "IcmsPercentual", Header = "IcmsPercentual")]
		[CompositeKeyPart]
		public decimal IcmsPercentual { get; set; }
		#endregion	// Variáveis Públicas e Propriedades mapeadas de Chave Primária para Banco de dados | Primary Keys

		#region Variáveis Públicas e Propriedades Mapeadas de Campos do Banco de dados
		/// <summary>
		/// Valor Total Líquido
		/// </summary>
		[Column(Name = "ValorTotalLiquido", Header = "ValorTotalLiquido")]
		public decimal ValorTotalLiquido { get; set; }

		/// <summary>
		/// Valor da Base de Cálculo do ICMS
		/// </summary>
		[Column(Name = "BaseCalculoIcms", Header = "BaseCalculoIcms")]
		public decimal BaseCalculoIcms { get; set; }

		/// <summary>
		/// Valor do ICMS
		/// </summary>
		[Column(Name = "IcmsValor", Header = "IcmsValor")]
		public decimal IcmsValor { get; set; }
		#endregion	// Variáveis Públicas e Propriedades Mapeadas de Campos do Banco de dados
	}
}
