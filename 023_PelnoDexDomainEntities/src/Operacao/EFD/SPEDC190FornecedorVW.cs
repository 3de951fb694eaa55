using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Operacao.EFD
{
	/// <summary>
	/// Tabela de Registro SPED C190 View Fornecedor
	/// </summary>
	[Table(Name = "VwOpr_SPEDC190Fornecedor", Description = "Tabela de Registro SPED C190 Fornecedor", Resource = "View.VwOpr_SPEDC190Fornecedor.sql", IsView = true)]
	public class SPEDC190FornecedorVW : PelnoDexEntity
	{
		#region Variáveis Públicas e Propriedades mapeadas de Chave Primária para Banco de dados | Primary Keys

		/// <summary>
		/// Nota de Fornecedor
		/// </summary>
		[BelongsTo(Name = "Numero", ForeignKey = "Numero", Description = "Nota Fiscal de Entrada")]
		[CompositeKeyPart]
		public NotaFiscalFornecedorVO NotaFiscalFornecedor { get; set; }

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

		/// <summary>
		/// Valor da Redução do ICMS
		/// </summary>
		[Column(Name = "ValorReducaoIcms", Header = "ValorReducaoIcms")]
		public decimal ValorReducaoIcms { get; set; }

		/// <summary>
		/// Valor da Base de Cálculo do ICMS Substituto
		/// </summary>
		[Column(Name = "BaseCalculoIcmsSt", Header = "BaseCalculoIcmsSt")]
		public decimal BaseCalculoIcmsSt { get; set; }

		/// <summary>
		/// Valor do ICMS Substituto
		/// </summary>
		[Column(Name = "IcmsStValor", Header = "IcmsStValor")]
		public decimal IcmsStValor { get; set; }

		/// <summary>
		/// Valor do IPI
		/// </summary>
		[Column(Name = "IpiValor", Header = "IpiValor")]
		public decimal IpiValor { get; set; }

		/// <summary>
		/// Valor do Frete
		/// </summary>
		[Column(Name = "FreteValor", Header = "FreteValor")]
		public decimal FreteValor { get; set; }

		/// <summary>
		/// Valor de Outras Despesas
		/// </summary>
		[Column(Name = "OutrasDespesas", Header = "OutrasDespesas")]
		public decimal OutrasDespesas { get; set; }

		/// <summary>
		/// Valor do Seguro
		/// </summary>
		[Column(Name = "SeguroValor", Header = "SeguroValor")]
		public decimal SeguroValor { get; set; }

		/// <summary>
		/// Valor do FCP
		/// </summary>
		[Column(Name = "FcpValor", Header = "FcpValor")]
		public decimal FcpValor { get; set; }		
		
		/// <summary>
		/// Valor do FCP ST
		/// </summary>
		[Column(Name = "FcpStValor", Header = "FcpStValor")]
		public decimal FcpStValor { get; set; }
		#endregion	// Variáveis Públicas e Propriedades Mapeadas de Campos do Banco de dados
	}
}
