/*
 * This partial class is part of the web form for a company's own invoice. It handles button events
 * for confirming an item and loading header defaults, and it reacts to CFOP and ICMS CST choices.
 * It also manages the import declaration (DI) attached to an invoice item. Choosing an item CFOP
 * sets the item price from the product and enables the DI button only for inbound foreign CFOPs;
 * if the CFOP is not eligible, any DI the item already has is deleted. The hidden fields
 * hiddenItemPrimaryKey, hiddenItemDiPrimaryKey and hiddenContemDi carry state from
 * FillWindowDeclaracaoImportacao to RemoverDi, and RemoverDi clears the DI fields after a
 * successful commit.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Domain.Contracts.Contracts;
using Ext.Net;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Propria
{
    public partial class FrmNotaFiscalPropriaOperacao : WPGenerica
    {
        /// <summary>
        /// Any exception from confirming the item is shown to the user as a message box instead of
        /// reaching the page.
        /// </summary>
        private void btnConfirmarProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                ConfirmarProduto();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }
        private void btnModelo_Click(object sender, DirectEventArgs e)
        {
            CarregarModelo();
        }
        /// <summary>
        /// Fills header defaults: the company's fiscal regime and NF-e sale series (each only if a
        /// preference exists), plus issue, posting and exit dates and times. The entity argument is
        /// not read.
        /// </summary>
        private void CarregarModelo(IEntity entity = null)
        {
            try
            {
                var empresa = PageUtils.GetEmpresaLogada(this.Page);
                var EfdRegimeFiscalVO = PreferenciaEmpresaEFDBusiness.GetRegimeFiscal(empresa, false);
                if (EfdRegimeFiscalVO != null)
                {
                    txtRegimeFiscal.SearchEntityWithoutSearch(EfdRegimeFiscalVO);
                }
                string Serie = PreferenciaEmpresaEFDBusiness.GetSerieNFeVenda(empresa);
                if (Serie != null)
                {
                    txtSerie.SetValue(Serie);
                }
                txtDataEmissao.SetValue(DateTime.Now);
                // Times are stored as 24-hour "HH:mm" text. Each field reads the clock separately,
                // so the values can differ slightly if a minute boundary passes between calls.
                txtHoraEmissao.SetValue(DateTime.Now.ToString("HH:mm"));
                txtDataLancamento.SetValue(DateTime.Now);
                txtDataSaida.SetValue(DateTime.Now);
                txtHoraSaida.SetValue(DateTime.Now.ToString("HH:mm"));
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }
        /// <summary>
        /// Acts only for CST 101 or 201; any other CST does nothing. The entity must be an
        /// EfdCstIcmsVO, or the cast throws.
        /// </summary>
        private void CarregarProdutoCstIcms(IEntity entity)
        {
            EfdCstIcmsVO cstIcms = (EfdCstIcmsVO)entity;
            if (cstIcms.Id == "101" || cstIcms.Id == "201")
            {
                // Taxes are recalculated before the credit percentage is read. A zero percentage
                // is then replaced by the company's ICMS-ST credit preference; a non-zero value
                // entered earlier is kept.
                CalcularImpostos();
                var icmsPercentual = txtProdutoIcmsCreditoPercentual.GetDecimalValue();
                if (icmsPercentual == decimal.Zero)
                {
                    var empresa = PageUtils.GetEmpresaLogada(this.Page);
                    decimal aproveitamentoIcmsStPercentual = PreferenciaEmpresaEFDBusiness.AproveitamentoIcmsStPercentual(empresa);
                    txtProdutoIcmsCreditoPercentual.SetTextValue(aproveitamentoIcmsStPercentual, false);
                }
                windowProdutoIcmsCredito.Show();
                // Opens the credit window with focus on the credit base field, so the user can
                // type the base at once.
                ControlUtils.Call(txtProdutoBaseCalculoIcmsCredito.SetFocusSelect(300));
            }
        }
        /// <summary>
        /// Wraps CarregarCfop so a lookup or cast failure appears as a message box.
        /// </summary>
        private void BtnCfop_Click(object sender, DirectEventArgs e)
        {
            try
            {
                CarregarCfop();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }
        /// <summary>
        /// Reads the header CFOP with only IsDevolucao loaded, which is the one property the
        /// overload below inspects.
        /// </summary>
        private void CarregarCfop()
        {
            // The throwaway instance only gives the lambda a typed variable to name the property;
            // it is replaced by the lookup result.
            EfdCfopVO cfop = new EfdCfopVO();
            cfop = txtCfop.GetEntityWithoutSearch<EfdCfopVO>(ExpressionList.New(() => cfop.IsDevolucao));
            CarregarCfop(cfop);
        }
        /// <summary>
        /// A return CFOP shows the return-billing panel and its tab, and any other CFOP hides both.
        /// In either case the main tab is activated afterward, so the view always returns to it.
        /// </summary>
        private void CarregarCfop(IEntity entity)
        {
            EfdCfopVO cfop = (EfdCfopVO)entity;
            if (cfop.IsDevolucao)
            {
                this.pnlFaturamentoDevolucao.Show();
                this.tabPanel.UnhideTabStripItem(this.pnlFaturamentoDevolucao);
            }
            else
            {
                this.pnlFaturamentoDevolucao.Hide();
                this.tabPanel.HideTabStripItem(this.pnlFaturamentoDevolucao);
            }
            this.tabPanel.Activate(this.pnlPrincipal);
        }
        /// <summary>
        /// Passing null makes the method read the CFOP from the item CFOP field itself. The price
        /// is set only when a product is selected. The DI button check at the end runs whether or
        /// not a product is found.
        /// </summary>
        private void CarregarProdutoCfop(IEntity entity)
        {
            EfdCfopVO cfop = (EfdCfopVO)entity;
            if (cfop == null)
            {
                cfop = new EfdCfopVO();
                cfop = this.txtProdutoCfop.GetEntityWithoutSearch<EfdCfopVO>(this.txtProdutoCfop.ExpressionList);
            }
            ProdutoConsultaVW produtoConsulta = new ProdutoConsultaVW();
            // Only the three prices are loaded, because they are all the branch below reads from
            // the product.
            produtoConsulta = this.txtProdutoConsulta.GetEntityWithoutSearch<ProdutoConsultaVW>(ExpressionList.New(() => produtoConsulta.PrecoVenda, () => produtoConsulta.PrecoCusto, () => produtoConsulta.PrecoCompra));
            if (produtoConsulta != null)
            {
                EfdCfopParametrosVO cfopParametros = new EfdCfopParametrosVO();
                // The parameters row is looked up by the CFOP's own Id. When there is no CFOP, the
                // query is skipped and the sale price is used.
                cfopParametros = cfop == null ? null : Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria<EfdCfopParametrosVO>(cfopParametros, ExpressionList.New(() => cfopParametros.IsPrecoCompra, () => cfopParametros.IsPrecoCusto), DetachedCriteria.New(() => cfopParametros.Id == cfop.Id));
                if (cfopParametros != null)
                {
                    // Purchase price takes precedence over cost price. For example, a CFOP whose
                    // parameters set both flags gets PrecoCompra. Only these two branches
                    // recompute the net total and taxes; the sale-price paths just set the unit
                    // price.
                    if (cfopParametros.IsPrecoCompra)
                    {
                        this.txtProdutoPreco.SetTextValue(produtoConsulta.PrecoCompra, false);
                        this.txtProdutoPrecoTotalLiquido.SetTextValue(GetPrecoLiquido(), false);
                        CalcularImpostos();
                    }
                    else if (cfopParametros.IsPrecoCusto)
                    {
                        this.txtProdutoPreco.SetTextValue(produtoConsulta.PrecoCusto, false);
                        this.txtProdutoPrecoTotalLiquido.SetTextValue(GetPrecoLiquido(), false);
                        CalcularImpostos();
                    }
                    else
                    {
                        this.txtProdutoPreco.SetTextValue(produtoConsulta.PrecoVenda, false);
                    }
                }
                else
                {
                    this.txtProdutoPreco.SetTextValue(produtoConsulta.PrecoVenda, false);
                }
                // The return panel is shown here only on the first request. On postbacks its
                // visibility is left as it is.
                if (!this.IsPostBack)
                {
                    if (cfop != null && cfop.IsDevolucao)
                    {
                        this.pnlFaturamentoDevolucao.Show();
                    }
                }
            }
            // If the new CFOP no longer allows a DI but the item has one, the DI is deleted from
            // the database right away. RemoverDi throws if no grid row or DI key is stored in the
            // hidden fields.
            bool habilitaDi = IsHabilitaDi(cfop);
            this.btnInserirDi.Disabled = !habilitaDi;
            if (!habilitaDi && ContemDi)
            {
                RemoverDi();
            }
        }
        /// <summary>
        /// A DI is allowed only when the CFOP is both inbound and foreign. A null CFOP yields
        /// false.
        /// </summary>
        private bool IsHabilitaDi(EfdCfopVO cfop)
        {
            if (cfop == null)
            {
                return false;
            }
            else
            {
                return cfop.IsEntrada && cfop.IsExterior;
            }
        }
        /// <summary>
        /// Sets the insert button from the item's CFOP, then loads the item's declarations and
        /// shows only the first one. If the item has none, the method returns and leaves the hidden
        /// fields and window fields as they were.
        /// </summary>
        private void FillWindowDeclaracaoImportacao(NotaFiscalPropriaItemVO notaFiscalPropriaItem)
        {
            this.btnInserirDi.Disabled = !IsHabilitaDi(notaFiscalPropriaItem.Cfop);
            NotaFiscalPropriaDeclaracaoImportacaoVO notaFiscalPropriaDeclaracaoImportacao;
            notaFiscalPropriaDeclaracaoImportacao = new NotaFiscalPropriaDeclaracaoImportacaoVO();
            IList<NotaFiscalPropriaDeclaracaoImportacaoVO> col = Veltatec.Data.Utils.EntityUtils.GetAll<NotaFiscalPropriaDeclaracaoImportacaoVO>(notaFiscalPropriaDeclaracaoImportacao,
                ExpressionList.New(() => notaFiscalPropriaDeclaracaoImportacao, () => notaFiscalPropriaDeclaracaoImportacao.NotaFiscalPropriaItem.Id),
                DetachedCriteria.New(() => notaFiscalPropriaDeclaracaoImportacao.NotaFiscalPropriaItem.Id == notaFiscalPropriaItem.Id));
            notaFiscalPropriaDeclaracaoImportacao = col.FirstOrDefault<NotaFiscalPropriaDeclaracaoImportacaoVO>();
            if (notaFiscalPropriaDeclaracaoImportacao == null) return;
            // These hidden fields are what RemoverDi later reads to find the declaration to
            // delete.
            hiddenItemDiPrimaryKey.StatelessValue = notaFiscalPropriaDeclaracaoImportacao.PrimaryKey;
            hiddenContemDi.StatelessValue = "1";
            // When a declaration exists, both buttons are enabled, whatever the CFOP check above
            // decided.
            btnInserirDi.Disabled = false;
            btnRemoverDi.Disabled = false;
            // UFs are stored as enum names. An empty or null name leaves the combo value null
            // instead of being parsed.
            var ufDesembaraco = default(UnidadeFederativa?);
            if (!string.IsNullOrEmpty(notaFiscalPropriaDeclaracaoImportacao.UfDesembaraco))
            {
                ufDesembaraco = EnumUtils.GetEnumByName<UnidadeFederativa>(notaFiscalPropriaDeclaracaoImportacao.UfDesembaraco);
            }
            var ufAdquirente = default(UnidadeFederativa?);
            if (!string.IsNullOrEmpty(notaFiscalPropriaDeclaracaoImportacao.UfAdquirente))
            {
                ufAdquirente = EnumUtils.GetEnumByName<UnidadeFederativa>(notaFiscalPropriaDeclaracaoImportacao.UfAdquirente);
            }
            txtDiNumeroDocumento.SetTextValue(notaFiscalPropriaDeclaracaoImportacao.NumeroDocumento, false);
            txtDiDataRegistro.SetTextValue(notaFiscalPropriaDeclaracaoImportacao.DataRegistro);
            txtDiLocalDesembaraco.SetTextValue(notaFiscalPropriaDeclaracaoImportacao.LocalDesembaraco, false);
            cmbDiUfDesembaraco.SetTextValue(ufDesembaraco);
            txtDiDataDesembaraco.SetTextValue(notaFiscalPropriaDeclaracaoImportacao.DataDesembaraco);
            cmbDiTipoViaTransporte.SetTextValue(notaFiscalPropriaDeclaracaoImportacao.TipoViaTransporte);
            txtDiValorAfrmm.SetTextValue(notaFiscalPropriaDeclaracaoImportacao.ValorAfrmn, false);
            cmbDiFormaImportacao.SetTextValue(notaFiscalPropriaDeclaracaoImportacao.FormaImportacao);
            txtDiCnpjAdquirente.SetTextValue(notaFiscalPropriaDeclaracaoImportacao.CnpjAdquirente, false);
            cmdDiUfAdquirente.SetTextValue(ufAdquirente);
            txtDiCodigoExportador.SetTextValue(notaFiscalPropriaDeclaracaoImportacao.CodigoExportador, false);
            NotaFiscalPropriaDeclaracaoImportacaoAdicaoVO notaFiscalPropriaDeclaracaoImportacaoAdicao;
            notaFiscalPropriaDeclaracaoImportacaoAdicao = new NotaFiscalPropriaDeclaracaoImportacaoAdicaoVO();
            // Only the first addition of this declaration is displayed. If there is none, the
            // method returns after the declaration fields are already filled.
            IList<NotaFiscalPropriaDeclaracaoImportacaoAdicaoVO> colAdi = Veltatec.Data.Utils.EntityUtils.GetAll<NotaFiscalPropriaDeclaracaoImportacaoAdicaoVO>(notaFiscalPropriaDeclaracaoImportacaoAdicao,
                ExpressionList.New(() => notaFiscalPropriaDeclaracaoImportacaoAdicao, () => notaFiscalPropriaDeclaracaoImportacaoAdicao.NotaFiscalPropriaDeclaracaoImportacao.Id),
                DetachedCriteria.New(() => notaFiscalPropriaDeclaracaoImportacaoAdicao.NotaFiscalPropriaDeclaracaoImportacao.Id == notaFiscalPropriaDeclaracaoImportacao.Id));
            notaFiscalPropriaDeclaracaoImportacaoAdicao = colAdi.FirstOrDefault<NotaFiscalPropriaDeclaracaoImportacaoAdicaoVO>();
            if (notaFiscalPropriaDeclaracaoImportacaoAdicao == null) return;
            txtAdiNumero.SetTextValue(notaFiscalPropriaDeclaracaoImportacaoAdicao.NumeroAdicao, false);
            txtAdiSequenciaItem.SetTextValue(notaFiscalPropriaDeclaracaoImportacaoAdicao.NumeroSequencia, false);
            txtAdiCodigoFabricante.SetTextValue(notaFiscalPropriaDeclaracaoImportacaoAdicao.CodigoFabricante, false);
            txtAdiDescontoItem.SetTextValue(notaFiscalPropriaDeclaracaoImportacaoAdicao.ValorDescontoAdicao, false);
            txtAdiNumeroDrawback.SetTextValue(notaFiscalPropriaDeclaracaoImportacaoAdicao.NumeroDrawback, false);
        }
        /// <summary>
        /// Reloads the four combos from their enums before clearing every field in the DI window.
        /// </summary>
        private void LimpaTodosOsCamposNoWindowDeclaracaoImportacao()
        {
            cmbDiUfDesembaraco.FillFromEnumNull<UnidadeFederativa>();
            cmbDiTipoViaTransporte.FillFromEnumNull<TipoViaTransporteDI>();
            cmbDiFormaImportacao.FillFromEnumNull<TipoIntermedioDI>();
            cmdDiUfAdquirente.FillFromEnumNull<UnidadeFederativa>();
            ControlUtils.LimpaTodosOsCamposNoContainer(windowDeclaracaoImportacao);
        }
        /// <summary>
        /// Deletes the selected item's DI and its additions in one transaction. It requires both
        /// the item key and the DI key in the hidden fields, otherwise it throws
        /// InvalidOperationException. The hidden DI state and window fields are cleared only after
        /// a successful commit, so they survive a rollback.
        /// </summary>
        private void RemoverDi()
        {
            string itemPk = FormaterUtils.FormatString(this.hiddenItemPrimaryKey.StatelessValue);
            if (string.IsNullOrEmpty(itemPk))
            {
                throw new InvalidOperationException("É necessário selecionar uma linha do grid.");
            }
            string itemDiPk = FormaterUtils.FormatString(this.hiddenItemDiPrimaryKey.StatelessValue);
            if (string.IsNullOrEmpty(itemDiPk))
            {
                throw new InvalidOperationException("Declaração de Importação inválida.");
            }
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    em.BeginTransaction();
                    NotaFiscalPropriaItemVO notaFiscalPropriaItem;
                    // Stub entities carrying only primary keys are enough to identify the rows to
                    // delete.
                    notaFiscalPropriaItem = new NotaFiscalPropriaItemVO();
                    notaFiscalPropriaItem.SetPrimaryKey(itemPk);
                    NotaFiscalPropriaDeclaracaoImportacaoVO notaFiscalPropriaDeclaracaoImportacao;
                    notaFiscalPropriaDeclaracaoImportacao = new NotaFiscalPropriaDeclaracaoImportacaoVO();
                    notaFiscalPropriaDeclaracaoImportacao.SetPrimaryKey(itemDiPk);
                    notaFiscalPropriaDeclaracaoImportacao.NotaFiscalPropriaItem = notaFiscalPropriaItem;
                    // Additions are deleted before the declaration, so no addition is left
                    // referring to a removed declaration.
                    RemoverDiAdicoes(em, notaFiscalPropriaDeclaracaoImportacao);
                    em.Delete(notaFiscalPropriaDeclaracaoImportacao);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
            hiddenItemDiPrimaryKey.StatelessValue = null;
            hiddenContemDi.StatelessValue = null;
            LimpaTodosOsCamposNoWindowDeclaracaoImportacao();
        }
        /// <summary>
        /// Deletes every declaration of the item, matched by item Id and by the invoice's company,
        /// model, series and number. The item must therefore have its invoice, company and model
        /// set. It neither commits nor deletes additions; the caller owns the transaction and must
        /// remove additions first.
        /// </summary>
        private void RemoverDi(IEntityManager em, NotaFiscalPropriaItemVO notaFiscalPropriaItem)
        {
            NotaFiscalPropriaDeclaracaoImportacaoVO notaFiscalPropriaDeclaracaoImportacao;
            notaFiscalPropriaDeclaracaoImportacao = new NotaFiscalPropriaDeclaracaoImportacaoVO();
            em.Delete(notaFiscalPropriaDeclaracaoImportacao, DetachedCriteria.New(() => notaFiscalPropriaDeclaracaoImportacao.NotaFiscalPropriaItem.Id == notaFiscalPropriaItem.Id,
                () => notaFiscalPropriaDeclaracaoImportacao.NotaFiscalPropriaItem.NotaFiscalPropria.Empresa.Id == notaFiscalPropriaItem.NotaFiscalPropria.Empresa.Id,
                () => notaFiscalPropriaDeclaracaoImportacao.NotaFiscalPropriaItem.NotaFiscalPropria.Modelo.Id == notaFiscalPropriaItem.NotaFiscalPropria.Modelo.Id,
                () => notaFiscalPropriaDeclaracaoImportacao.NotaFiscalPropriaItem.NotaFiscalPropria.Serie == notaFiscalPropriaItem.NotaFiscalPropria.Serie,
                () => notaFiscalPropriaDeclaracaoImportacao.NotaFiscalPropriaItem.NotaFiscalPropria.Numero == notaFiscalPropriaItem.NotaFiscalPropria.Numero));
        }
        /// <summary>
        /// Delegates by the declaration's item, so all additions of every declaration on that item
        /// are deleted, not only those of this declaration.
        /// </summary>
        private void RemoverDiAdicoes(IEntityManager em, NotaFiscalPropriaDeclaracaoImportacaoVO notaFiscalPropriaDeclaracaoImportacao)
        {
            RemoverDiAdicoes(em, notaFiscalPropriaDeclaracaoImportacao.NotaFiscalPropriaItem);
        }
        /// <summary>
        /// Uses the same item-and-invoice criteria as the declaration delete. It runs inside the
        /// caller's transaction and does not commit.
        /// </summary>
        private void RemoverDiAdicoes(IEntityManager em, NotaFiscalPropriaItemVO notaFiscalPropriaItem)
        {
            NotaFiscalPropriaDeclaracaoImportacaoAdicaoVO notaFiscalPropriaDeclaracaoImportacaoAdicao;
            notaFiscalPropriaDeclaracaoImportacaoAdicao = new NotaFiscalPropriaDeclaracaoImportacaoAdicaoVO();
            em.Delete(notaFiscalPropriaDeclaracaoImportacaoAdicao, DetachedCriteria.New(
                () => notaFiscalPropriaDeclaracaoImportacaoAdicao.NotaFiscalPropriaDeclaracaoImportacao.NotaFiscalPropriaItem.Id == notaFiscalPropriaItem.Id,
                () => notaFiscalPropriaDeclaracaoImportacaoAdicao.NotaFiscalPropriaDeclaracaoImportacao.NotaFiscalPropriaItem.NotaFiscalPropria.Empresa.Id == notaFiscalPropriaItem.NotaFiscalPropria.Empresa.Id,
                () => notaFiscalPropriaDeclaracaoImportacaoAdicao.NotaFiscalPropriaDeclaracaoImportacao.NotaFiscalPropriaItem.NotaFiscalPropria.Modelo.Id == notaFiscalPropriaItem.NotaFiscalPropria.Modelo.Id,
                () => notaFiscalPropriaDeclaracaoImportacaoAdicao.NotaFiscalPropriaDeclaracaoImportacao.NotaFiscalPropriaItem.NotaFiscalPropria.Serie == notaFiscalPropriaItem.NotaFiscalPropria.Serie,
                () => notaFiscalPropriaDeclaracaoImportacaoAdicao.NotaFiscalPropriaDeclaracaoImportacao.NotaFiscalPropriaItem.NotaFiscalPropria.Numero == notaFiscalPropriaItem.NotaFiscalPropria.Numero));
        }
    }
}
