using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Operacao.EFD
{
	/// <summary>
	/// Tabela de Registro SPED C490 ECF View
	/// </summary>
	[Table(Name = "VwOpr_SPEDC490ECF", Description = "Tabela de Registro SPED C490 ECF", Resource = "View.VwOpr_SPEDC490ECF.sql", IsView = true)]
	public class SPEDC490ECFVW : PelnoDexEntity
	{
		#region Variáveis Públicas e Propriedades mapeadas de Chave Primária para Banco de dados | Primary Keys

		/// <summary>
		/// Código da Empresa
		/// </summary>
		[BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa")]
		[CompositeKeyPart]
		public PelnoDex.Domain.Entities.Cadastro.Tabelas.EmpresaVO Empresa { get; set; }

		/// <summary>
		/// Número de Série do ECF
		/// </summary>
		[Column(Name = "NumeroSerie", Header = "NumeroSerie")]
		[CompositeKeyPart]
		public string NumeroSerie { get; set; }

		/// <summary>
		/// Data do Movimento
		/// </summary>
		[Column(Name = "DataMovimento", Header = "Data do Movimento", IsNullable = false, IsOnlyDatePart = false)]
		[CompositeKeyPart]
		public System.DateTime DataMovimento { get; set; }

		/// <summary>
		/// CST ICMS
		/// </summary>
		[Column(Name = "IcmsCst", Header = "IcmsCst")]
		[CompositeKeyPart]
		public string IcmsCst { get; set; }

		/// <summary>
		/// CFOP
		/// </summary>
		[Column(Name = "CFOP", Header = "CFOP")]
		[CompositeKeyPart]
		public string CFOP { get; set; }

		/// <summary>
		/// Percentual de ICMS
		/// </summary>
		[Column(Name = "IcmsAliquota", Header = "IcmsAliquota")]
		[CompositeKeyPart]
		public decimal IcmsAliquota { get; set; }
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
