/*
 * Reads the VwOpr_SPED1600 view, whose SQL definition is named by the View.VwOpr_SPED1600.sql
 * resource. Each row gives a year, a month, a payment institution type and code, an optional
 * person code and a value. No member is marked as a key.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Enums.EFD;

namespace PelnoDex.Domain.Entities.Operacao.EFD
{
    [Table(Name = "VwOpr_SPED1600", Description = "Tabela de Registro SPED 1600", IsView = true, Resource = "View.VwOpr_SPED1600.sql")]
    public class SPED1600VW : PelnoDexEntity
    {
        [Column(Name = "Ano", Header = "Ano")]
        public int Ano { get; set; }

        [Column(Name = "Mes", Header = "Mes")]
        public int Mes { get; set; }

        [Column(Name = "TipoInstituicaoPagamento", Header = "Tipo Instituição Pagamento")]
        public IndicadorTipoInstituicaoPagamento TipoInstituicaoPagamento { get; set; }

        [Column(Name = "cInstituicaoPagamento", Header = "Código da Instituição Pagamento")]
        public double InstituicaoPagamentoId { get; set; }

        /// <summary>
        /// Nullable, so a row can carry a value with no person code, while InstituicaoPagamentoId
        /// is non-nullable.
        /// </summary>
        [Column(Name = "cPessoa", Header = "Código da Pessoa")]
        public double? PessoaId { get; set; }

        [Column(Name = "Valor")]
        public decimal Valor { get; set; }
    }
}
