using System;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Enums.Promocao;

namespace PelnoDex.Domain.Entities.Cadastro.Promocao
{
    /// <summary>
    /// Maps promotion payment methods to TbCad_PromocaoFormaPagamento, linking a promotion to one
    /// payment method. Estado defaults to Valido. DataExcluida and UsuarioExcluida are nullable and
    /// sit beside Estado, so a row can carry a removal date and user as well as its state.
    /// </summary>
    [Table(Name = "TbCad_PromocaoFormaPagamento", Description = "Tabela de Formas de Pagamentos da Promoção")]
    public class PromocaoFormaPagamentoVO : PelnoDexEntity
    {
        #region Properties

        /// <summary>
        /// Código da Forma de Pagamento da Promoção
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cPromocaoFormaPagamento", Header = "Promoção Forma Pagamento", Description = "Promoção Forma de Pagamento")]
        public double? Id { get; set; }

        /// <summary>
        /// Promoção da Forma de Pagamento da Promoção
        /// </summary>
        [BelongsTo(Name = "cPromocao", ForeignKey = "cPromocao", Description = "Código da Promoção")]
        public PromocaoVO Promocao { get; set; }

        /// <summary>
        /// Forma de Pagamento da Promoção
        /// </summary>
        [BelongsTo(Name = "cFormaPagamento", ForeignKey = "cFormaPagamento", Description = "Código da Forma de Pagamento")]
        public FinanceiroFormaPagamentoVO FormaPagamento { get; set; }

        /// <summary>
        /// Estado da Promoção da Forma de Pagamento da Promoção
        /// </summary>
        [Column(Name = "Estado", Header = "Estado", Default = PromocaoFormaPagamentoEstadoEnum.Valido)]
        public PromocaoFormaPagamentoEstadoEnum Estado { get; set; }

        /// <summary>
        /// Data da Forma de Pagamento da Promoção
        /// </summary>
        [Column(Name = "DataExcluida", Header = "Data Excluida", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataExcluida { get; set; }

        /// <summary>
        /// Usuario que Excluiu a Forma de Pagamento da Promoção
        /// </summary>
        [BelongsTo(Name = "cUsuarioExcluida", ForeignKey = "cUsuario", Description = "Usuário", IsNullable = true)]
        public UsuarioVO UsuarioExcluida { get; set; }

        #endregion
    }
}
