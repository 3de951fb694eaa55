namespace Safe.Domain.Entities.IntegradorSiscobra.Operacao.Financeiro.ContasReceber
{
    using Veltatec.Data.Framework.Attributes;
    using Veltatec.Data.Framework.Enum;
    using Safe.Domain.Contracts;
    using System;

	/// <summary>
	/// Entidade que representa um lançamento de caixa/conta
	/// </summary>
	[Table(Name = "LancCaixaConta", Description = "Tabela de Lançamentos - Dinheiro no Caixa")]
    public class LancCaixaContaSiscobraVO : SafeEntity
    {
		/// <summary>
		/// Identificador de Caixa/Conta (Cod)
		/// </summary>
		[IncrementalKey(GenerationMethod = IdGenerationMethodEnum.SqlServer)]
		[Column(Name = "Cod", Header = "Cod")]
        public double? Id { get; set; }

		/// <summary>
		/// NumeroDocumento
		/// </summary>
		[Column(Name = "NumeroDocumento", Header = "Nr Doc", Length = 30)]
        public string NumeroDocumento { get; set; }

		/// <summary>
		/// Venda
		/// </summary>
		[Column(Name = "Venda", Header = "Venda", IsNullable = true)]
        public double? Venda { get; set; }

		/// <summary>
		/// Data
		/// </summary>
		[Column(Name = "Data", Header = "Data")]
        public DateTime Data { get; set; }

		/// <summary>
		/// CaixaConta
		/// </summary>
		[Column(Name = "Conta", Header = "Caixa/Conta", IsNullable = false)]
        public double? CaixaConta { get; set; }

		/// <summary>
		/// CentroCusto
		/// </summary>
		[Column(Name = "CentroCusto", Header = "Centro de Custo", IsNullable = false)]
        public double? CentroCusto { get; set; }

		/// <summary>
		/// ValorCredito
		/// </summary>
		[Column(Name = "Credito", Header = "Valor do Crédito")]
        public decimal ValorCredito { get; set; }

		/// <summary>
		/// ValorDebito
		/// </summary>
		[Column(Name = "Debito", Header = "Valor do Débito")]
        public decimal ValorDebito { get; set; }

		/// <summary>
		/// Observacoes
		/// </summary>
		[Column(Name = "Obs", Header = "Observações", Length = 100)]
        public string Observacoes { get; set; }

        /// <summary>
        /// ID da Baixa
        /// </summary>
        [Column(Name = "CodBaixa", Header = "ID da Baixa")]
        public double BaixaId { get; set; }

		/// <summary>
		/// Usuario
		/// </summary>
		[Column(Name = "Usuario", Header = "Usuário", IsNullable = true)]
        public string Usuario { get; set; }

		/// <summary>
		/// NomeUsuario
		/// </summary>
		[Column(Name = "NomeUsuario", Header = "Nome do Usuário", IsNullable = true)]
        public string NomeUsuario { get; set; }

	}
}
