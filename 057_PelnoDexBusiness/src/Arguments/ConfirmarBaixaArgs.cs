/*
 * Shared base of ConfirmarPagamentoArgs, ConfirmarRecebimentoArgs and
 * BoletoRetornoRecebimentoArgs, holding the document type, user and decimal amounts. An unset
 * decimal reads as 0, not as missing.
 */
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Enums.Financeiro;

namespace PelnoDex.Business.Arguments
{
    public class ConfirmarBaixaArgs
    {
        public DocumentoTipoEnum DocTipo { get; set; }

        public UsuarioVO Usuario { get; set; }

        public decimal ValorCapital { get; set; }

        public decimal ValorTotal { get; set; }

        public decimal ValorRestante { get; set; }

        public decimal ValorRecebido { get; set; }

        public decimal ValorDescontoCapital { get; set; }

        public decimal PercentualDescontoCapital { get; set; }

        public decimal ValorJuros { get; set; }

        public decimal PercentualJuros { get; set; }

        public decimal ValorMulta { get; set; }

        public decimal PercentualMulta { get; set; }

        /// <summary>
        /// Each value and percentage pair is stored independently, and nothing here keeps a value
        /// consistent with its percentage.
        /// </summary>
        public decimal ValorJurosMaximo { get; set; }

        public decimal ValorMultaMaximo { get; set; }
    }
}
