/*
 * Holds the TbSys_SingleOperPreferences settings: lines between receipts, the product used for
 * miscellaneous sales, and switches for requiring a supervisor password, printing after payment,
 * and generating NFC-e after card or PIX payments. No column is marked as a key, and DefaultText
 * is not overridden.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Sistema
{
    [Table(Name = "TbSys_SingleOperPreferences")]
    public class SistemaSingleOperPreferencesVO : PdvEntity
    {
        #region Propriedades

        [Column(Name = "EcfLinhasEntreCupons", Header = "Linhas entre Cupons")]
        public int EcfLinhasEntreCupons { get; set; }

        /// <summary>
        /// A nullable int, so an unset value is null rather than zero.
        /// </summary>
        [Column(Name = "VendaProdutosDiversos", Header = "Produto Diversos")]
        public int? VendaProdutosDiversos { get; set; }

        /// <summary>
        /// The column name VendaRequerSenhaSuperProdDiv differs from the property name, so any
        /// query written against the table must use the column name.
        /// </summary>
        [Column(Name = "VendaRequerSenhaSuperProdDiv", Header = "Requer Senha Supervisor ao lançar Produtos Diversos?")]
        public bool VendaRequerSenhaSupervisorLancarProdutosDiversos { get; set; }

        [Column(Name = "VendaImprimirAposPagamentos", Header = "Imprimir Venda após os Pagamentos?")]
        public bool VendaImprimirAposPagamentos { get; set; }

        [Column(Name = "VendaGerarNfceAposPagamentosCartao", Header = "Gerar NFC-e após os Pagamentos com Cartão?")]
        public bool VendaGerarNfceAposPagamentosCartao { get; set; }
        [Column(Name = "VendaGerarNfceAposPagamentosPix", Header = "Gerar NFC-e após os Pagamentos com PIX?")]
        public bool VendaGerarNfceAposPagamentosPix { get; set; }

        #endregion
    }
}
