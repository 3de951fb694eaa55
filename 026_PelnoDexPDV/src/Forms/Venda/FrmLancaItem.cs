/*
 * Opens a modal item-entry dialog for one product line of a sale and returns the entered item when
 * the user confirms. EfetuarLancamento loads only the product's EAN, description and promotion
 * flag, hands them to the form, and reads ItemResult after an OK close. Two handlers on base-class
 * events ask for supervisor authentication: one when the discount exceeds the allowed limit, and
 * one whenever a promotional product is validated. The form restores the chosen discount mode ("%"
 * or "$") from form preferences on load and saves it again on closing.
 */
using Veltatec.Api.eCommerce.Client.Helpers;
using Veltatec.Base.Logger;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Win.UI.Args;
using Veltatec.Win.UI.BusinessArgs;
using PelnoDex.PDV.BusinessArgs;
using PelnoDex.PDV.Business.Cadastros.Produto;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Enums;
using PelnoDex.PDV.Exceptions;
using PelnoDex.PDV.Extensions;
using PelnoDex.PDV.Forms.Seguranca;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Sistema;
using PelnoDex.PDV.Utils;
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace PelnoDex.PDV.Forms.Venda
{
    public class FrmLancaItem : Veltatec.Win.UI.Gui.Forms.FrmLancaItem
    {
        private const string TIPO_DESCONTO_SECTION = "TipoDesconto";

        /// <summary>
        /// Returns true only when the dialog closes with OK and the base form produced a non-null
        /// ItemResult; in every other case itemResult stays null.
        /// </summary>
        public static bool EfetuarLancamento(FrmLancaItemBusinessArgs args, bool isHabilitaQuantidade
            , out FrmLancaItemBusinessResult itemResult)
        {
            itemResult = null;
            var frmMain = Global.FrmMain;

            var produto = new ProdutoVO();
            // Only the three listed properties are requested, so other ProdutoVO members used by
            // the form should not be relied on unless they are added to this list.
            produto = ProdutoBusiness.GetProdutoVOById(args.ProdutoId, ExpressionList.New(
                () => produto.Ean
                , () => produto.Descricao
                , () => produto.IsPromocaoAtiva
            ));

            using (var frm = new FrmLancaItem(args, isHabilitaQuantidade))
            {
                // The parent panel is hidden only when the main form's background form is not
                // already visible.
                frm.HideParentPanel = !frmMain.IsFrmFundoVisible;
                frm.Produto = produto;

                if (frm.ShowDialog(frmMain) == DialogResult.OK)
                {
                    itemResult = frm.ItemResult;
                }
            }

            return itemResult != null;
        }

        private ProdutoVO Produto { get; set; }

        public FrmLancaItem(FrmLancaItemBusinessArgs args, bool isHabilitaQuantidade) :
            base(args)
        {
            InitComponent();
            // When the caller disables quantity editing, the user can change only the discount.
            this.txtQuantidade.Enabled = isHabilitaQuantidade;
        }

        private void InitComponent()
        {
            // Focus starts on the discount box, and the minimum width is fixed at the current
            // width while the height may still shrink.
            this.createDefaultActionsKeys = true;
            base.ActiveControl = this.txtDesconto;

            this.MinimumSize = new Size(base.Width, 0);
            base.SetFontLayout(this.Font, 15.75f);

            base.DescontoExcedido += FrmLancaItem_DescontoExcedido;
            base.ValidaInformacoes += FrmLancaItem_ValidaInformacoes;
        }

        /// <summary>
        /// The message shows the product, the discount as a value and a percentage, the table
        /// price, the lowest allowed unit price and the net price. Whether the item is accepted
        /// depends on whether a supervisor with the VendaDescontoItemMaior credential
        /// authenticates.
        /// </summary>
        private void FrmLancaItem_DescontoExcedido(object sender, FrmLancaItemDescontoExcedidoEventArgs e)
        {
            var args = new AutenticaSupervisorBusinessArgs
            {
                Credencial = SupervisorCredencialEnum.VendaDescontoItemMaior,
                PercentualDescontoConcedido = e.DescontoPercentual,
            };

            var sb = new StringBuilder();
            sb.AppendFormat("Produto: {0} ({1}){2}", GetProdutoId(), e.Descricao, NewLine(2));
            sb.AppendFormat("Desconto: {0} ({1}%){2}", e.DescontoValor.FormatCurrency(), e.DescontoPercentual, NewLine(2));
            sb.AppendFormat("Pr Venda: {0}{1}", precoVendaTabela.FormatCurrency(), NewLine());
            sb.AppendFormat("Pr Venda mín. permitido: {0}{1}", e.PrecoUnitarioMinimoValor.FormatCurrency(), NewLine());
            sb.AppendFormat("Pr Venda c/ Desconto: {0}", e.PrecoUnitarioLiquido.FormatCurrency());

            e.IsDescontoAutorizado = FrmAutenticaPessoa.AutenticarSupervisor(this, "Desconto Excedido", sb.ToString(), args);
        }

        /// <summary>
        /// For a product with an active promotion, every validation needs supervisor approval. Any
        /// failure, including a missing Produto, is shown to the user and cancels the validation
        /// rather than propagating.
        /// </summary>
        private void FrmLancaItem_ValidaInformacoes(object sender, FrmLancaItemValidaInformacoesEventArgs e)
        {
            try
            {
                if (this.Produto.IsPromocaoAtiva)
                {
                    decimal descontoValor = base.GetDescontoValor();
                    // The percentage is derived from the value just computed, so both lines of the
                    // message describe the same discount.
                    decimal descontoPercentual = base.GetDescontoPercentual(descontoValor);
                    decimal precoVendaLiquido = base.GetPrecoUnitarioLiquido();

                    var sb = new StringBuilder();
                    sb.AppendFormat("Produto: {0} ({1}){2}", GetProdutoId(), Produto.DefaultText, NewLine(2));
                    sb.AppendFormat("Desconto: {0} ({1}){2}", descontoValor.FormatCurrency(), descontoPercentual, NewLine(2));
                    sb.AppendFormat("Pr Venda: {0}{1}", precoVendaTabela.FormatCurrency(), NewLine());
                    sb.AppendFormat("Pr Venda c/ Desconto: {0}", precoVendaLiquido.FormatCurrency());

                    e.Cancelled = !FrmAutenticaPessoa.AutenticarSupervisor(this
                        , "Desconto de Produto em Promoção", sb.ToString());
                }
            }
            catch (Exception ex)
            {
                base.ShowError(ex.Message);
                e.Cancelled = true;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (base.CenterForm)
            {
                PdvControlUtils.CenterForm(this);
            }

            this.LerTipoDesconto();
        }

        protected override void OnShown(EventArgs e)
        {
            // The parent panel is hidden before the base Shown handlers run, and it is shown again
            // in OnFormClosing after the base handlers run.
            PdvControlUtils.HideParentPanel(this, base.HideParentPanel);
            base.OnShown(e);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            PdvControlUtils.ShowParentPanel(this, base.HideParentPanel);

            // The mode is saved on every close, whether the user confirms or cancels.
            this.GravarTipoDesconto();
        }

        /// <summary>
        /// Uses the product id or the EAN, depending on ProdutoHelper's rule.
        /// </summary>
        private string GetProdutoId() => ProdutoHelper.GetProdutoIdOuEan(this.produtoId, this.Produto.Ean);

        private string NewLine(int total = 1) => StringUtils.NewLine(total);

        private void GravarTipoDesconto()
        {
            var tipoDesconto = base.radioDescontoPercentual.Checked ? "%" : "$";
            AppConfig.FormPreferences.WriteValue(this, TIPO_DESCONTO_SECTION, tipoDesconto);
        }


        private void LerTipoDesconto()
        {
            // Any stored value other than "%" selects the value mode; if nothing is stored, the
            // default is "%".
            var tipoDesconto = AppConfig.FormPreferences.ReadValue<string>(this, TIPO_DESCONTO_SECTION, "%");
            if (tipoDesconto == "%")
            {
                base.radioDescontoPercentual.Checked = true;
            }
            else
            {
                base.radioDescontoValor.Checked = true;
            }
        }
    }
}
