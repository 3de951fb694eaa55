/*
 * Shows or edits one boleto installment, and lists the remittance and return items that share its
 * nosso número. Page_Load hooks FillForm, FillEntity and PrepareFormEditar onto events of the
 * master page, so the master decides when the form is filled, when an edit is saved and when
 * editing is enabled. FillForm reads the stored boleto into the controls by primary key.
 * FillEntity checks the master's due date and value against the original installment, applies the
 * chosen cedente and remittance flag, regenerates the boleto data and saves it through the
 * master's entity manager. The grid is set up through PrepareGrid and filtered through
 * PrepareGridFilters.
 */
#region Using Directives

using System;
using System.Web.Mvc;
using System.Web.UI;
using System.Web.UI.WebControls;

using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;

using Ext.Net;

using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Boleto;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Boleto;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Contracts;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Master.Pages;
using System.Data;

#endregion
using ComboBox = Ext.Net.ComboBox;

namespace PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Boleto
{
    public class FrmDetalharBoletos : WPGenerica
    {
        protected PPanel PPanel1;
        protected PTextBox txtNossoNumero;
        protected CompositeField cpfCedente;
        protected PEntitySearchField txtCedente;
        protected PTextBox txtCedenteName;
        protected PCheckBox chkIsEnviadoRemessa;

        /// <summary>
        /// Holds the grid's pre-filters; it is handed to the grid in Page_Load.
        /// </summary>
        protected PHidden gridRemessaRetornoHiddenPreFilters;
        protected UcGridPanel gridRemessaRetorno;

        /// <summary>
        /// The grid's locking view is set during PreInit, which runs before Page_Load configures
        /// the grid.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            UcGridPanel.SetLockingGridView(Context);
        }

        /// <summary>
        /// Event subscriptions do not survive a postback, so every handler and search-field setting
        /// is registered again on each request.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            SetControlsMaxLength();

            this.Master.FillForm += FillForm;
            this.Master.FillEntity += FillEntity;
            this.Master.PrepareFormEditar += PrepareFormEditar;

            // The local cedente only serves as the root of the lambda that tells the search field
            // which entity type it resolves.
            FinanceiroCedenteVO cedente = new FinanceiroCedenteVO();
            txtCedente.SetDataColumn(() => cedente);
            txtCedente.DefaultTextControl = txtCedenteName;
            txtCedente.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroCedente.aspx";
            // The trigger click and special-key events go to shared extension handlers;
            // ConsultaUrl above names the lookup page.
            txtCedente.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtCedente.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            gridRemessaRetorno.PrepareGrid += GridRemessaRetorno_FrmLoad;
            gridRemessaRetorno.HiddenPreFilters = gridRemessaRetornoHiddenPreFilters;
            this.gridRemessaRetorno.PrepareGridFilters += new Action(this.GridRemessaRetorno_PrepareGridFilters);
        }

        /// <summary>
        /// Runs when the master prepares edit mode, and unlocks the cedente field and the
        /// remittance checkbox for that mode only.
        /// </summary>
        private void PrepareFormEditar(DocumentoParcelaReceberVO obj)
        {
            txtCedente.Disabled = false;
            chkIsEnviadoRemessa.Disabled = false;
            chkIsEnviadoRemessa.Show();
        }

        protected void FillForm(string primaryKey)
        {
            // Only the Detalhar operation gets "Detalhar Boletos"; every other operation type gets
            // "Editar Boletos".
            this.Master.PanelTitulo.Title = this.Master.OperacaoTipoEnum == Web.Gui.Enumeradores.OperacaoTipoEnum.Detalhar ? "Detalhar Boletos" : "Editar Boletos";

            BoletoParcelaReceberVO boletoParcela = new BoletoParcelaReceberVO();
            // Only these four columns are fetched; the fields set below come from them.
            boletoParcela = EntityUtils.GetEntityByCriteria(boletoParcela, ExpressionList.New(() => boletoParcela.NossoNumero, () => boletoParcela.IsEnviadoRemessa, () => boletoParcela.Cedente.Id, () => boletoParcela.Cedente.ContaBancaria.Banco.Descricao), DetachedCriteria.NewFromKeys(boletoParcela, primaryKey));

            txtCedente.Text = FormaterUtils.FormatInteger(boletoParcela.Cedente.Id);
            txtCedenteName.Text = boletoParcela.Cedente.DefaultText;
            txtNossoNumero.Text = boletoParcela.NossoNumero;
            chkIsEnviadoRemessa.SetValue(boletoParcela.IsEnviadoRemessa);
        }

        /// <summary>
        /// Runs inside the master's save with its entity manager em, so the load, GerarBoleto and
        /// Save all share that manager. Every check throws before the entity is changed, so a
        /// rejected edit leaves the boleto untouched, and focus moves to the bad field first so the
        /// user lands on it.
        /// </summary>
        private void FillEntity(IEntityManager em, string primaryKey)
        {
            BoletoParcelaReceberVO boletoParcela = new BoletoParcelaReceberVO();
            // BoletoExpressionList is used because the checks below read
            // DocumentoParcelaReceber.DataVencimento and ValorCapitalTotal from this load.
            boletoParcela = EntityUtils.GetEntityByCriteria(em, boletoParcela, ContaReceberBoletoBusiness.BoletoExpressionList, DetachedCriteria.NewFromKeys(boletoParcela, primaryKey));

            DateTime? dataVencimento = this.Master.TxtDataVencimento.GetDateTime();
            decimal valorDocumento = this.Master.TxtValor.GetDecimalValue();

            // Only a strictly earlier date is rejected. With an original date of 10/05, 09/05
            // fails and 10/05 passes. If the field is empty the nullable comparison is false, so
            // an empty date passes this check.
            if (dataVencimento < boletoParcela.DocumentoParcelaReceber.DataVencimento)
            {
                this.Master.TxtDataVencimento.Focus();
                throw new Exception("A data de vencimento não pode ser menor que a original.");
            }

            // Equal values pass. With an original total of 100.00, an entry of 99.99 is rejected
            // and 100.00 is accepted.
            if (valorDocumento < boletoParcela.DocumentoParcelaReceber.ValorCapitalTotal)
            {
                this.Master.TxtValor.Focus();
                throw new Exception("O valor não pode ser menor que o original.");
            }

            FinanceiroCedenteVO cedente = new FinanceiroCedenteVO();
            // Loads the cedente with its convention number, instruction, portfolio, and bank
            // account and bank data; a null result is treated as no selection.
            cedente = txtCedente.GetEntity<FinanceiroCedenteVO>(ExpressionList.New(() => cedente.Id, () => cedente.NumeroConvenio, () => cedente.Instrucao, () => cedente.Carteira
                                                              , () => cedente.ContaBancaria.Id, () => cedente.ContaBancaria.Agencia, () => cedente.ContaBancaria.NumeroConta
                                                              , () => cedente.ContaBancaria.Descricao, () => cedente.ContaBancaria.Banco.Id, () => cedente.ContaBancaria.Banco.Descricao));

            if (cedente == null)
            {
                txtCedente.Focus();
                throw new Exception("Selecione um cedente.");
            }

            boletoParcela.Cedente = cedente;
            boletoParcela.IsEnviadoRemessa = chkIsEnviadoRemessa.Checked;
            boletoParcela.UsuarioUltimaAlteracao = PageUtils.GetUsuarioLogado(this.Page);
            boletoParcela.DataUltimaAlteracao = DateTime.Now;
            // Every save from this page marks the boleto as a remittance change, whatever else was
            // edited.
            boletoParcela.IsRemessaAlteracao = true;

            // GerarBoleto runs before Save so that the save's field list can include NossoNumero,
            // the formatted nosso número, the barcode and the digitable lines next to the edited
            // fields.
            ContaReceberBoletoBusiness.GerarBoleto(em, boletoParcela);
            em.Save(boletoParcela, () => boletoParcela.Cedente, () => boletoParcela.IsEnviadoRemessa, () => boletoParcela.UsuarioUltimaAlteracao, () => boletoParcela.DataUltimaAlteracao, () => boletoParcela.IsRemessaAlteracao, () => boletoParcela.NossoNumero, () => boletoParcela.NossoNumeroFormatado, () => boletoParcela.CodigoBarra, () => boletoParcela.LinhaDigitavel, () => boletoParcela.LinhaDigitavelFormatada);
        }

        /// <summary>
        /// Takes MaxLength from the StringMaxSize of the NossoNumero column mapping, so the text
        /// box follows the entity definition.
        /// </summary>
        public void SetControlsMaxLength()
        {
            BoletoParcelaReceberVO boletoParcela = new BoletoParcelaReceberVO();

            txtNossoNumero.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => boletoParcela.NossoNumero).StringMaxSize;
        }

        /// <summary>
        /// Loads the boleto's NossoNumero by the master's PrimaryKey and uses it as a pre-filter,
        /// so the grid only lists remittance and return items with that nosso número.
        /// </summary>
        private void GridRemessaRetorno_PrepareGridFilters()
        {
            BoletoRemessaRetornoItemVW entityInstance = new BoletoRemessaRetornoItemVW();
            BoletoParcelaReceberVO documentoParcelaReceberVO = new BoletoParcelaReceberVO();

            var documentoParcela = EntityUtils.FillEntity(documentoParcelaReceberVO, this.Master.PrimaryKey, ExpressionList.New(() => documentoParcelaReceberVO.NossoNumero));
            this.gridRemessaRetorno.AddPreFilter(() => entityInstance.NossoNumero, documentoParcela.NossoNumero, true);
        }

        /// <summary>
        /// Configures a grid without pagination or footer that loads by itself, ordered by
        /// DataOcorrencia and then DataOperacao.
        /// </summary>
        private void GridRemessaRetorno_FrmLoad(ConsultaEventArgs args)
        {
            BoletoRemessaRetornoItemVW entityInstance = new BoletoRemessaRetornoItemVW();

            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.StorePrimary.AutoLoad = true;

            args.GridPanel.HasPagination = false;
            args.GridPanel.FooterToolBar.Visible = false;

            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.DataOcorrencia, () => entityInstance.DataOperacao);


            // Binds the whole row and shows the return item id when there is one, otherwise the
            // remittance item id. A row with return id 42 and remittance id 7 shows 42; a row with
            // only remittance id 7 shows 7.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance, new ColumnMetaData
            {
                Header = "Código",
                Width = 70,
                Renderer = new DelegateTextRenderer(x =>
                {
                    BoletoRemessaRetornoItemVW remessaRetorno = (BoletoRemessaRetornoItemVW)x;

                    if (remessaRetorno.BoletoRetornoItemId.HasValue)
                    {
                        return new TextRenderer().Renderize(remessaRetorno.BoletoRetornoItemId);
                    }
                    else return new TextRenderer().Renderize(remessaRetorno.BoletoRemessaItemId);
                })
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Tipo, new ColumnMetaData
            {
                Header = "Tipo",
                Width = 75,
                Renderer = new TextRenderer()
            });

            // Joins the occurrence code and description with " - ", so code 02 with description
            // Entrada shows as "02 - Entrada".
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance, new ColumnMetaData
            {
                Header = "Ocorrência",
                Width = 190,
                Renderer = new DelegateTextRenderer(x =>
                {
                    BoletoRemessaRetornoItemVW remessaRetorno = (BoletoRemessaRetornoItemVW)x;

                    return remessaRetorno.CodigoOcorrencia + " - " + remessaRetorno.DescricaoOcorrencia;
                })
            });

            // A second column also headed Ocorrência, which renders the TipoOcorrencia enum.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.TipoOcorrencia, new ColumnMetaData
            {
                Header = "Ocorrência",
                Width = 80,
                Renderer = new EnumRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataOcorrencia, new ColumnMetaData
            {
                Header = "Data Ocorrência",
                Width = 120,
                Renderer = new DateRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataOperacao, new ColumnMetaData
            {
                Header = "Data Operação",
                Width = 120,
                Renderer = new DateRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.HoraOperacao, new ColumnMetaData
            {
                Header = "Hora Operação",
                Width = 120,
                Renderer = new TimeRenderer()
            });

            // The columns for Código and the combined Ocorrência bind the whole row rather than
            // these fields, so the four fields their renderers read are requested here as extra
            // expressions.
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.BoletoRemessaItemId);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.BoletoRetornoItemId);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.CodigoOcorrencia);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.DescricaoOcorrencia);
        }

        /// <summary>
        /// Casts base.Master to WMContaReceberDetalhar; a page placed on any other master would
        /// fail this cast with InvalidCastException.
        /// </summary>
        public WMContaReceberDetalhar Master
        {
            get { return (WMContaReceberDetalhar)base.Master; }
        }
    }
}
