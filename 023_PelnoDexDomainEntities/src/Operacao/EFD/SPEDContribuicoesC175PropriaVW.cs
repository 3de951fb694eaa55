using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Operacao.EFD
{
	/// <summary>
	/// Tabela de Registro SPED Contribuicoes C175 Propria VW
	/// </summary>
	[Table(Name = "VwOpr_SPEDContribuicoesC175Propria", Description = "Tabela de Registro SPED Contribuicoes C190 Propria", Resource = "View.VwOpr_SPEDContribuicoesC175Propria.sql", IsView = true)]
	public class SPEDContribuicoesC175PropriaVW : PelnoDexEntity
	{
		#region Variáveis Públicas e Propriedades mapeadas de Chave Primária para Banco de dados | Primary Keys

		/// <summary>
		/// Nota Fiscal Propria
		/// </summary>
		[BelongsTo(Name = "Numero", ForeignKey = "Numero", Description = "Nota Fiscal Própria")]
		[CompositeKeyPart]
		public NotaFiscalPropriaVO NotaFiscalPropria { get; set; }

		/// <summary>
		/// CST Pis
		/// </summary>
		[BelongsTo(Name = "cCstPis", ForeignKey = "cCstPis", Description = "Código do CST PIS")]
		[CompositeKeyPart]
		public EfdCstPisVO CstPis { get; set; }

		/// <summary>
		/// CST COFINS
		/// </summary>
		[BelongsTo(Name = "cCstCofins", ForeignKey = "cCstCofins", Description = "Código do CST COFINS")]
		[CompositeKeyPart]
		public EfdCstCofinsVO CstCofins { get; set; }

		/// <summary>
		/// Cfop
		/// </summary>
		[BelongsTo(Name = "cCfop", ForeignKey = "cCfop", Description = "Código do CFOP")]
		[CompositeKeyPart]
		public EfdCfopVO Cfop { get; set; }

		/// <summary>
		/// Percentual de PIS
		/// </summary>
		[Column(Name = "PisPercentual", Header = "PisPercentual")]
		[CompositeKeyPart]
		public decimal PisPercentual { get; set; }

		/// <summary>
		/// Percentual de COFINS
		/// </summary>
		[Column(Name = "CofinsPercentual", Header = "CofinsPercentual")]
		[CompositeKeyPart]
		public decimal CofinsPercentual { get; set; }
		#endregion	// Variáveis Públicas e Propriedades mapeadas de Chave Primária para Banco de dados | Primary Keys

		#region Variáveis Públicas e Propriedades Mapeadas de Campos do Banco de dados
		/// <summary>
		/// Valor Total Líquido
		/// </summary>
		[Column(Name = "ValorTotalLiquido", Header = "ValorTotalLiquido")]
		public decimal ValorTotalLiquido { get; set; }

		/// <summary>
		/// Valor Total Bruto
		/// </summary>
		[Column(Name = "ValorTotalBruto", Header = "ValorTotalBruto")]
		public decimal ValorTotalBruto { get; set; }

		/// <summary>
		/// Valor do Desconto
		/// </summary>
		[Column(Name = "DescontoValor", Header = "DescontoValor")]
		public decimal DescontoValor { get; set; }

		/// <summary>
		/// Valor da Base de Cálculo do Pis
		/// </summary>
		[Column(Name = "BaseCalculoPis", Header = "BaseCalculoPis")]
		public decimal BaseCalculoPis { get; set; }

		/// <summary>
		/// Valor do PIS
		/// </summary>
		[Column(Name = "PisValor", Header = "PisValor")]
		public decimal PisValor { get; set; }

		/// <summary>
		/// Valor da Base de Cálculo do Cofins
		/// </summary>
		[Column(Name = "BaseCalculoCofins", Header = "BaseCalculoCofins")]
		public decimal BaseCalculoCofins { get; set; }

		/// <summary>
		/// Valor do COFINS
		/// </summary>
		[Column(Name = "CofinsValor", Header = "CofinsValor")]
		public decimal CofinsValor { get; set; }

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
		/// Valor do ICMS Substituto
		/// </summary>
		[Column(Name = "IcmsStValor", Header = "IcmsStValor")]
		public decimal IcmsStValor { get; set; }

		/// <summary>
		/// Valor do ICMS
		/// </summary>
		[Column(Name = "IcmsValor", Header = "IcmsValor")]
		public decimal IcmsValor { get; set; }

		/// <summary>
		/// Código da Conta Contábil
		/// </summary>
		[Column(Name = "CodigoContaContabil", Header = "CodigoContaContabil")]
		public string CodigoContaContabil { get; set; }
		#endregion	// Variáveis Públicas e Propriedades Mapeadas de Campos do Banco de dados
	}
}
