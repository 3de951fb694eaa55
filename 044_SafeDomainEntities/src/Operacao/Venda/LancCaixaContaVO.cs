/*
 * Maps one row of the LancCaixaConta table, described as cash-register entries, to an object.
 * Several property names differ from their columns (ValorCredito is Credito, Observacoes is Obs,
 * BaixaId is CodBaixa), so the Column Name, not the property name, is what appears in the table.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Operacao.Venda
{
    [Table(Name = "LancCaixaConta", Description = "Tabela de Lançamentos - Dinheiro no Caixa")]
    public class LancCaixaContaVO : SafeEntity
    {
        /// <summary>
        /// The key comes from the framework's generator method. Its protected setter keeps code
        /// outside this class and its subclasses from assigning it.
        /// </summary>
        [IncrementalKey(GenerationMethod = Veltatec.Data.Framework.Enum.IdGenerationMethodEnum.Generator)]
        [Column(Name = "Cod", Header = "Cod")]
        public double? Id { get; protected set; }

        [Column(Name = "NumeroDocumento", Header = "Nr Doc", Length = 30)]
        public string NumeroDocumento { get; set; }

        [Column(Name = "Venda", Header = "Venda", IsNullable = true)]
        public double? Venda { get; set; }

        [Column(Name = "Data", Header = "Data")]
        public DateTime Data { get; set; }

        /// <summary>
        /// Links to the cash account through the Conta column, matched against the account's
        /// Codigo; the link is declared not nullable.
        /// </summary>
        [BelongsTo(Name = "Conta", ForeignKey = "Codigo", IsNullable = false)]
        public Domain.Entities.Cadastro.Financeiro.CaixaContaVO CaixaConta { get; set; }

        [Column(Name = "CentroCusto", Header = "Centro de Custo", IsNullable = false)]
        public double? CentroCusto { get; set; }

        [Column(Name = "Credito", Header = "Valor do Crédito")]
        public decimal ValorCredito { get; set; }

        [Column(Name = "Debito", Header = "Valor do Débito")]
        public decimal ValorDebito { get; set; }

        [Column(Name = "Obs", Header = "Observações", Length = 100)]
        public string Observacoes { get; set; }

        [Column(Name = "CodBaixa", Header = "ID da Baixa")]
        public double BaixaId { get; set; }

        [Column(Name = "Usuario", Header = "Usuário", IsNullable = true)]
        public string Usuario { get; set; }

        [Column(Name = "NomeUsuario", Header = "Nome do Usuário", IsNullable = true)]
        public string NomeUsuario { get; set; }

        [Column(Name = "NumCOO", Header = "Número do COO")]
        public int NumCoo { get; set; }
    }
}
