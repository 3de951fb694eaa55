/*
 * Rewrites the tax fields of own-issued and supplier invoice items, and their header totals, over
 * a date range, then saves a CorrecaoFiscalLogVO describing what was done. Page_Load wires the
 * lookup fields, and ConfigureControls attaches the four click handlers. Every handler checks the
 * two date fields before touching any data. BtnExecutar_Click builds UPDATE statements from the
 * origin filters and the destination values. The rule buttons run the fixed SQL text in
 * NF_PROPRIA_REGRA_SQL or NF_FORNECEDOR_REGRA_SQL, and BtnAtualizarNcms_Click copies product NCMs
 * onto items of rejected notes.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business.Extensions;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.EFD;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using System;
using System.Collections.Generic;
using System.Text;

namespace PelnoDex.Web.Operacoes.EFD
{
    /// <summary>
    /// Holds no state beyond the control fields declared below. Each direct event reads the current
    /// control values and builds its SQL from them, so nothing carries over between requests except
    /// what the controls post back.
    /// </summary>
    public class FrmCorrecaoFiscal : WPGenerica
    {
        #region WebControls

        protected Viewport viewPort;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;
        protected Toolbar toolbarPrincipal;

        protected ColumnLayout ColumnLayout3;

        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;
        /// <summary>
        /// Start and end of the period for all four actions. Each handler throws
        /// InvalidOperationException when either date is empty, and its catch turns that into the
        /// message shown to the user before any SQL runs. An end date earlier than the start makes
        /// every BETWEEN in the statements match no rows.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataInicial;
        protected PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataFinal;

        protected CompositeField CompositeField1;
        /// <summary>
        /// Origin fields only narrow the rows that BtnExecutar_Click updates. An empty field adds
        /// no condition, so with all four empty every item in the period qualifies. The CFOP filter
        /// applies to headers and items separately, while the three CST filters apply to items
        /// only.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCfopOrigem;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtCfopOrigemDescricao;

        protected CompositeField CompositeField3;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCstIcmsOrigem;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtCstIcmsOrigemDescricao;

        protected CompositeField CompositeField13;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCstPisOrigem;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtCstPisOrigemDescricao;

        protected CompositeField CompositeField2;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCstCofinsOrigem;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtCstCofinsOrigemDescricao;

        /// <summary>
        /// Select which tables BtnExecutar_Click touches: own invoices, supplier invoices or both.
        /// With neither checked, no UPDATE runs but the log row is still saved.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PCheckBox chkNotasProprias;
        protected PelnoDex.Web.UI.Entity.Controls.PCheckBox chkNotasFornecedor;

        protected PelnoDex.Web.UI.Entity.Controls.PFieldSet fieldsetAcoesExtras;
        /// <summary>
        /// Buttons wired in ConfigureControls. The two rule actions read only the date fields. The
        /// NCM action reads the dates and chkAgendarNFMonitor, and ignores every origin and
        /// destination field.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnAtualizarNFPropriaRegra;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnAtualizarNFFornecedorRegra;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnAtualizarNcms;
        /// <summary>
        /// Read only by BtnAtualizarNcms_Click. Checking it adds a second UPDATE to that handler's
        /// transaction and a line to its log text.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PCheckBox chkAgendarNFMonitor;

        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;

        protected CompositeField CompositeField4;
        /// <summary>
        /// Destination codes overwrite the stored ones only when chosen; an empty destination field
        /// leaves that column as it is. A chosen destination CFOP is written to both header and
        /// item rows that pass the filters.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCfopDestino;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtCfopDestinoDescricao;

        protected CompositeField CompositeField7;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCstIcmsDestino;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtCstIcmsDestinoDescricao;
        /// <summary>
        /// Rate typed as a percentage, such as 18 for eighteen percent. BtnExecutar_Click divides
        /// it by 100 for the multiplication and stores the typed value in IcmsPercentual. The PIS
        /// and COFINS rate fields below follow the same convention.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtIcmsPercentualDestino;

        protected CompositeField CompositeField5;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCstPisDestino;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtCstPisDestinoDescricao;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtPisPercentualDestino;

        protected CompositeField CompositeField6;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCstCofinsDestino;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtCstCofinsDestinoDescricao;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtCofinsPercentualDestino;

        protected RadioGroup group1;
        /// <summary>
        /// With radioManterIcms checked, the ICMS base, value and rate stay as stored. Unchecked,
        /// they are recomputed from ValorTotalLiquido and txtIcmsPercentualDestino, even when no
        /// destination CST is chosen. The PIS and COFINS radio pairs below work the same way for
        /// their own columns.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PRadioButton radioManterIcms;
        protected PelnoDex.Web.UI.Entity.Controls.PRadioButton radioRecalcularIcms;

        protected RadioGroup RadioGroup1;
        protected PelnoDex.Web.UI.Entity.Controls.PRadioButton radioManterPis;
        protected PelnoDex.Web.UI.Entity.Controls.PRadioButton radioRecalcularPis;
        /// <summary>
        /// Adds the item's IcmsStValor to ValorTotalLiquido for both the PIS base and the PIS
        /// value. It has an effect only when radioManterPis is unchecked, and on the base only when
        /// the PIS rate is above 0.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PCheckBox chkPisSomarIcmsSt;

        protected RadioGroup RadioGroup2;
        protected PelnoDex.Web.UI.Entity.Controls.PRadioButton radioManterCofins;
        protected PelnoDex.Web.UI.Entity.Controls.PRadioButton radioRecalcularCofins;
        /// <summary>
        /// COFINS counterpart of chkPisSomarIcmsSt, read only on the COFINS recalculation path.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PCheckBox chkCofinsSomarIcmsSt;

        #endregion

        /// <summary>
        /// Forwards to the master page's button list through the typed Master property, so reading
        /// it fails whenever the cast there fails.
        /// </summary>
        public List<PButton> Buttons
        {
            get { return Master.Buttons; }
        }

        #region Private Methods

        /// <summary>
        /// Runs on every request, postbacks included, because ASP.NET creates a new page object per
        /// request. The code-created toolbar buttons and every DirectEvents subscription must be
        /// rebuilt each time, or later direct events would find no handler. A setup failure is
        /// caught and shown as an application error, and the page renders without the wiring that
        /// came after the failing step.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                ConfigureControls();

                // A single EfdCfopVO instance serves both CFOP fields. They also share the lookup
                // page, so origin and destination pick from the same CFOP table.
                var cfop = new EfdCfopVO();
                this.txtCfopOrigem.SetDataColumn(() => cfop);
                this.txtCfopOrigem.DefaultTextControl = this.txtCfopOrigemDescricao;
                this.txtCfopOrigem.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CFOP.aspx";
                // The trigger click and the special-key event go to the shared lookup handlers in
                // UserControlsExtension. Every search field below repeats this pairing with its
                // own lookup page.
                this.txtCfopOrigem.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
                this.txtCfopOrigem.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

                this.txtCfopDestino.SetDataColumn(() => cfop);
                this.txtCfopDestino.DefaultTextControl = this.txtCfopDestinoDescricao;
                this.txtCfopDestino.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CFOP.aspx";
                this.txtCfopDestino.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
                this.txtCfopDestino.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

                // Origin and destination CST fields bind to the Saida CST properties of one
                // RegraTributariaVO, so each tax's origin and destination fields share one binding
                // and one lookup page.
                var regraTributaria = new RegraTributariaVO();
                this.txtCstIcmsOrigem.SetDataColumn(() => regraTributaria.CstIcmsSaida);
                this.txtCstIcmsOrigem.DefaultTextControl = this.txtCstIcmsOrigemDescricao;
                this.txtCstIcmsOrigem.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_ICMS.aspx";
                this.txtCstIcmsOrigem.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
                this.txtCstIcmsOrigem.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

                this.txtCstPisOrigem.SetDataColumn(() => regraTributaria.CstPisSaida);
                this.txtCstPisOrigem.DefaultTextControl = this.txtCstPisOrigemDescricao;
                this.txtCstPisOrigem.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_PIS.aspx";
                this.txtCstPisOrigem.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
                this.txtCstPisOrigem.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

                this.txtCstCofinsOrigem.SetDataColumn(() => regraTributaria.CstCofinsSaida);
                this.txtCstCofinsOrigem.DefaultTextControl = this.txtCstCofinsOrigemDescricao;
                this.txtCstCofinsOrigem.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_COFINS.aspx";
                this.txtCstCofinsOrigem.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
                this.txtCstCofinsOrigem.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

                this.txtCstIcmsDestino.SetDataColumn(() => regraTributaria.CstIcmsSaida);
                this.txtCstIcmsDestino.DefaultTextControl = this.txtCstIcmsDestinoDescricao;
                this.txtCstIcmsDestino.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_ICMS.aspx";
                this.txtCstIcmsDestino.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
                this.txtCstIcmsDestino.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

                this.txtCstPisDestino.SetDataColumn(() => regraTributaria.CstPisSaida);
                this.txtCstPisDestino.DefaultTextControl = this.txtCstPisDestinoDescricao;
                this.txtCstPisDestino.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_PIS.aspx";
                this.txtCstPisDestino.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
                this.txtCstPisDestino.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

                this.txtCstCofinsDestino.SetDataColumn(() => regraTributaria.CstCofinsSaida);
                this.txtCstCofinsDestino.DefaultTextControl = this.txtCstCofinsDestinoDescricao;
                this.txtCstCofinsDestino.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_COFINS.aspx";
                this.txtCstCofinsDestino.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
                this.txtCstCofinsDestino.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);
            }
            catch (Exception ex)
            {
                // Only ex.Message reaches the user; the exception is not rethrown.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Configurar os botões e eventos.
        /// </summary>
        private void ConfigureControls()
        {
            // Botão Executar.
            PButton btnExecutar = new PButton();
            // Executar is created in code, which is why ConfigureControls has to run on every load
            // for its DirectClick to fire.
            btnExecutar.Text = "Executar";
            btnExecutar.IconCls = "css-class-btnConfirmar";
            btnExecutar.DirectClick += BtnExecutar_Click;

            // Items are appended in call order, so Executar comes before Voltar on the toolbar.
            this.toolbarPrincipal.Items.Add(btnExecutar);

            // Botão Voltar.
            PVoltarButton btnVoltar = new PVoltarButton();
            this.toolbarPrincipal.Items.Add(btnVoltar);

            // Ações Extras.
            this.btnAtualizarNcms.DirectClick += BtnAtualizarNcms_Click;
            // These buttons already exist as page fields; only their click handlers are attached
            // here, once per request.
            this.btnAtualizarNFPropriaRegra.DirectClick += BtnAtualizarNFPropriaRegra_Click;
            this.btnAtualizarNFFornecedorRegra.DirectClick += BtnAtualizarNFFornecedorRegra_Click;
        }

        /// <summary>
        /// Evento Click Atualizar NF Própria com as Regras.
        /// </summary>
        private void BtnAtualizarNFPropriaRegra_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // Company and user are read before validation. They are used only for the log row
                // written after the SQL succeeds.
                var empresa = PageUtils.GetEmpresaLogada(this.Page);
                var usuario = PageUtils.GetUsuarioLogado(this.Page);

                // An empty date aborts the action with the message below, before anything has been
                // executed.
                if (!this.txtDataInicial.GetDateTime().HasValue)
                    throw new InvalidOperationException("A data inicial não pode ser vazia.");

                if (!this.txtDataFinal.GetDateTime().HasValue)
                    throw new InvalidOperationException("A data final não pode ser vazia.");

                // .Date drops any time part. The SQL compares CAST(NF.DataEmissao AS DATE), so
                // both ends of the range cover whole days.
                DateTime dataInicial = ConvertibleUtils.ToDateTime(this.txtDataInicial.GetDateTime()).Date;
                DateTime dataFinal = ConvertibleUtils.ToDateTime(this.txtDataFinal.GetDateTime()).Date;

                // string.Format puts the same two literals from SqlUtils.SqlDateTime into {0} and
                // {1} of all three statements in NF_PROPRIA_REGRA_SQL.
                string command = string.Format(NF_PROPRIA_REGRA_SQL,
                    SqlUtils.SqlDateTime(dataInicial),
                    SqlUtils.SqlDateTime(dataFinal)
                );

                // The batch runs in one transaction of ExecuteStatement(string), so item rewrites
                // and header totals commit or roll back together. Example: an item with
                // ValorTotalLiquido 100.00, ReducaoIcmsPercentual 20.00 and a rule ICMS rate of
                // 18.00 gets base ((100 − 20) / 100) × 100 = 80, IcmsValor 80 × 0.18 = 14.40 and
                // IcmsPercentual 18.00. A rule rate of 0 gives base and value 0, whatever the
                // reduction.
                ExecuteStatement(command);

                // SaveSingleOperation runs after the batch has committed, so a failure here leaves
                // the invoice changes in place without a log row. OrigemLog is empty because this
                // action has no origin filter; DestinoLog records the period.
                CorrecaoFiscalLogVO correcaoFiscalLog = new CorrecaoFiscalLogVO();
                correcaoFiscalLog.Empresa = empresa;
                correcaoFiscalLog.Usuario = usuario;
                correcaoFiscalLog.DataHora = DateTime.Now;
                correcaoFiscalLog.OrigemLog = "";
                correcaoFiscalLog.DestinoLog = $"NF Próprias atualizadas conforme suas regras. De {FormaterUtils.FormatDate(dataInicial)} a {FormaterUtils.FormatDate(dataFinal)}.";
                correcaoFiscalLog.SaveSingleOperation();

                // Reached only when both the batch and the log save have succeeded.
                ControlUtils.ShowMessageBox("Ação concluída com sucesso.");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Evento Click Atualizar NF Fornecedor Regras.
        /// </summary>
        private void BtnAtualizarNFFornecedorRegra_Click(object sender, DirectEventArgs e)
        {
            try
            {
                var empresa = PageUtils.GetEmpresaLogada(this.Page);
                var usuario = PageUtils.GetUsuarioLogado(this.Page);

                if (!this.txtDataInicial.GetDateTime().HasValue)
                    throw new InvalidOperationException("A data inicial não pode ser vazia.");

                if (!this.txtDataFinal.GetDateTime().HasValue)
                    throw new InvalidOperationException("A data final não pode ser vazia.");

                // Both bounds are truncated to midnight here; the end bound is widened again
                // below.
                DateTime dataInicial = ConvertibleUtils.ToDateTime(this.txtDataInicial.GetDateTime()).Date;
                DateTime dataFinal = ConvertibleUtils.ToDateTime(this.txtDataFinal.GetDateTime()).Date;

                // SqlDateTimeFull keeps the time part. The end bound comes from
                // dataFinal.GetLastMoment() because NF_FORNECEDOR_REGRA_SQL compares
                // NF.DataLancamento without a cast. With a bare midnight end, entries later on the
                // final day would fall outside BETWEEN.
                string command = string.Format(NF_FORNECEDOR_REGRA_SQL,
                    SqlUtils.SqlDateTimeFull(dataInicial),
                    SqlUtils.SqlDateTimeFull(dataFinal.GetLastMoment())
                );

                // The item rewrite and the supplier header totals run as one batch in one
                // transaction.
                ExecuteStatement(command);

                CorrecaoFiscalLogVO correcaoFiscalLog = new CorrecaoFiscalLogVO();
                correcaoFiscalLog.Empresa = empresa;
                correcaoFiscalLog.Usuario = usuario;
                correcaoFiscalLog.DataHora = DateTime.Now;
                correcaoFiscalLog.OrigemLog = "";
                // Same log shape as the own-invoice rule action: an empty OrigemLog and the period
                // in DestinoLog, saved after the commit in its own operation.
                correcaoFiscalLog.DestinoLog = $"NF Fornecedor atualizadas conforme suas regras. De {FormaterUtils.FormatDate(dataInicial)} a {FormaterUtils.FormatDate(dataFinal)}.";
                correcaoFiscalLog.SaveSingleOperation();

                ControlUtils.ShowMessageBox("Ação concluída com sucesso.");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Envento Click Atualizar NCMs NF Propria.
        /// </summary>
        private void BtnAtualizarNcms_Click(object sender, DirectEventArgs e)
        {
            try
            {
                var empresa = PageUtils.GetEmpresaLogada(this.Page);
                var usuario = PageUtils.GetUsuarioLogado(this.Page);

                if (!this.txtDataInicial.GetDateTime().HasValue)
                    throw new InvalidOperationException("A data inicial não pode ser vazia.");

                if (!this.txtDataFinal.GetDateTime().HasValue)
                    throw new InvalidOperationException("A data final não pode ser vazia.");

                // Unlike the rule actions, these dates are not truncated with .Date. They go into
                // the BETWEEN conditions through DBConst.Date exactly as the controls return them.
                DateTime dataInicial = ConvertibleUtils.ToDateTime(this.txtDataInicial.GetDateTime());
                DateTime dataFinal = ConvertibleUtils.ToDateTime(this.txtDataFinal.GetDateTime());

                // These VO instances are never filled. They appear only in DBField.Field lambdas,
                // From and InnerJoin calls, and TableAttribute.Name, to name tables and columns
                // for the query builder.
                var notaFiscalPropria = new NotaFiscalPropriaVO();
                var produto = new ProdutoVO();
                var produtoEmbalagem = new ProdutoEmbalagemVO();
                var notaFiscalIten = new NotaFiscalPropriaItemVO();

                // Builds UPDATE item SET Ncm = a scalar subquery: the product joined to its
                // packaging on the product id, filtered by the packaging id stored on the item.
                // TopN(1) keeps the subquery to the single value a SET expression requires. When
                // no packaging row matches, the subquery yields NULL and Ncm becomes NULL.
                DBUpdateQuery updateQuery = DBQuery
                    .Update(notaFiscalIten.TableAttribute.Name)
                    .Set(DBField.Field(() => notaFiscalIten.Ncm), DBQuery
                        .Select(true)
                            .TopN(1)
                            .Field(DBField.Field(() => produto.NCM))
                        .From(produto)
                        .InnerJoin(produtoEmbalagem.TableAttribute.Name)
                            .On(DBField.Field(() => produtoEmbalagem.Produto.Id, produtoEmbalagem.TableAttribute.Name)
                            == DBField.Field(() => produto.Id, produto.TableAttribute.Name)
                        )
                        .Where(DBField.Field(() => produtoEmbalagem.Id, produtoEmbalagem)
                            == DBField.Field(() => notaFiscalIten.ProdutoEmbalagem)
                        )
                    );

                // Correlated EXISTS. An item qualifies only when its header, matched on Numero,
                // Serie, Modelo and Empresa, was emitted in the range and has Estado Rejeitada.
                // Items of notes in any other state keep their NCM.
                DBSelectQuery notasPropriaRejeitadasPeriodo =
                    DBQuery
                    .Select()
                        .Field(DBField.Field(() => notaFiscalPropria.Numero))
                    .From(notaFiscalPropria)
                    .Where(DBField.Field(() => notaFiscalPropria.Numero, notaFiscalIten)
                        == DBField.Field(() => notaFiscalPropria.Numero)
                    )
                    .AndWhere(DBField.Field(() => notaFiscalPropria.Serie, notaFiscalIten)
                        == DBField.Field(() => notaFiscalPropria.Serie)
                    )
                    .AndWhere(DBField.Field(() => notaFiscalPropria.Modelo.Id, notaFiscalIten)
                        == DBField.Field(() => notaFiscalPropria.Modelo.Id, notaFiscalPropria)
                    )
                    .AndWhere(DBField.Field(() => notaFiscalPropria.Empresa.Id, notaFiscalIten)
                        == DBField.Field(() => notaFiscalPropria.Empresa.Id, notaFiscalPropria)
                    )
                    .AndWhere(DBComparison.Between(
                        DBField.Field(() => notaFiscalPropria.DataEmissao, notaFiscalPropria),
                        DBConst.Date(dataInicial),
                        DBConst.Date(dataFinal)
                    ))
                    .AndWhere(DBComparison.Equal(
                        DBField.Field(() => notaFiscalPropria.Estado),
                        DBConst.Int32(NotaFiscalPropriaEstado.Rejeitada)
                    ));

                // This Where is the statement's only condition. Without it, every own-invoice item
                // in the table would receive a new NCM.
                updateQuery = updateQuery.Where(DBComparison.Exists(notasPropriaRejeitadasPeriodo));

                // This handler opens its own entity manager instead of calling ExecuteStatement.
                // That way the NCM update, the optional scheduling update and the log row share
                // one transaction.
                using (var entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        entityManager.BeginTransaction();

                        string command = updateQuery.ToSQLString(entityManager.DatabaseSqlBuilder());
                        entityManager.ExecuteStatement(command);

                        // The log text grows as statements succeed; the scheduling line is
                        // appended only after that update has run.
                        var builder = new StringBuilder();
                        builder.AppendLine($"Atualizado NCMs e EANs de NFs Rejeitadas");
                        builder.AppendLine($"Data Inicial: {dataInicial:dd/MM/yyyy}");
                        builder.AppendLine($"Data Final: {dataFinal:dd/MM/yyyy}");

                        // Scheduling depends only on the checkbox, so it runs even when the NCM
                        // update matched no rows.
                        if (this.chkAgendarNFMonitor.Checked)
                        {
                            // Agenda a NF no Monitor.
                            DBUpdateQuery updateNFMonitor = DBQuery
                                .Update(notaFiscalPropria.TableAttribute.Name)
                                .Set(DBField.Field(() => notaFiscalPropria.Estado), DBConst.Int32(NotaFiscalPropriaEstado.ProntaParaEnvio));

                            // Scheduling moves rejected notes of model 65 emitted in the range to
                            // ProntaParaEnvio. It runs after the NCM update in the same
                            // transaction, so the scheduled notes already carry the refreshed
                            // NCMs.
                            updateNFMonitor = updateNFMonitor.WhereAll(
                                DBComparison.Equal(DBField.Field(() => notaFiscalPropria.Modelo.Id, notaFiscalPropria), DBConst.Int32(65)),
                                DBComparison.Between(
                                    DBField.Field(() => notaFiscalPropria.DataEmissao, notaFiscalPropria),
                                    DBConst.Date(dataInicial),
                                    DBConst.Date(dataFinal)
                                ),
                                DBComparison.Equal(
                                    DBField.Field(() => notaFiscalPropria.Estado),
                                    DBConst.Int32(NotaFiscalPropriaEstado.Rejeitada)
                                )
                            );

                            command = updateNFMonitor.ToSQLString(entityManager.DatabaseSqlBuilder());
                            entityManager.ExecuteStatement(command);

                            builder.AppendLine($"NFCes Agendadas para o Monitor");
                        }

                        // The log row is saved through the same entityManager, so it commits or
                        // rolls back together with the updates. OrigemLog is null here, while the
                        // rule actions store an empty string.
                        var correcaoFiscalLog = new CorrecaoFiscalLogVO();
                        correcaoFiscalLog.Empresa = empresa;
                        correcaoFiscalLog.Usuario = usuario;
                        correcaoFiscalLog.DataHora = DateTime.Now;
                        correcaoFiscalLog.OrigemLog = null;
                        correcaoFiscalLog.DestinoLog = builder.ToString();
                        entityManager.Save(correcaoFiscalLog);

                        // After the commit the handler returns without a confirmation message;
                        // only failures are reported to the user.
                        entityManager.CommitTransaction();
                    }
                    catch
                    {
                        // Rollback, then rethrow so the outer catch shows the message. The using
                        // block disposes the manager on both paths.
                        entityManager.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Evento Click do Botão de Executar.
        /// </summary>
        private void BtnExecutar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                var empresa = PageUtils.GetEmpresaLogada(this.Page);
                var usuario = PageUtils.GetUsuarioLogado(this.Page);

                if (!this.txtDataInicial.GetDateTime().HasValue)
                    throw new InvalidOperationException("A data inicial não pode ser vazia.");

                if (!this.txtDataFinal.GetDateTime().HasValue)
                    throw new InvalidOperationException("A data final não pode ser vazia.");

                // Dates are taken as the controls return them, without .Date, and feed every
                // BETWEEN below through DBConst.Date.
                DateTime dataInicial = ConvertibleUtils.ToDateTime(this.txtDataInicial.GetDateTime());
                DateTime dataFinal = ConvertibleUtils.ToDateTime(this.txtDataFinal.GetDateTime());

                // Pega Origem
                var cfopOrigem = new EfdCfopVO();
                // A null result from GetEntity is how the rest of the method tells that a field
                // was left empty. A null origin entity adds no filter, and a null destination
                // entity leaves its column untouched. The new EfdCfopVO() only gives the lambda a
                // typed variable before it is replaced.
                cfopOrigem = this.txtCfopOrigem.GetEntity<EfdCfopVO>(ExpressionList.New(() =>
                    cfopOrigem.Id));

                var cstPisOrigem = new EfdCstPisVO();
                cstPisOrigem = this.txtCstPisOrigem.GetEntity<EfdCstPisVO>(ExpressionList.New(() =>
                    cstPisOrigem.Id));

                var cstCofinsOrigem = new EfdCstCofinsVO();
                cstCofinsOrigem = this.txtCstCofinsOrigem.GetEntity<EfdCstCofinsVO>(ExpressionList.New(() =>
                    cstCofinsOrigem.Id));

                var cstIcmsOrigem = new EfdCstIcmsVO();
                cstIcmsOrigem = this.txtCstIcmsOrigem.GetEntity<EfdCstIcmsVO>(ExpressionList.New(() =>
                    cstIcmsOrigem.Id));

                // Pega Destino
                var cfopDestino = new EfdCfopVO();
                cfopDestino = this.txtCfopDestino.GetEntity<EfdCfopVO>(ExpressionList.New(() =>
                    cfopDestino.Id));

                var cstPisDestino = new EfdCstPisVO();
                cstPisDestino = this.txtCstPisDestino.GetEntity<EfdCstPisVO>(ExpressionList.New(() =>
                    cstPisDestino.Id));

                var cstCofinsDestino = new EfdCstCofinsVO();
                cstCofinsDestino = this.txtCstCofinsDestino.GetEntity<EfdCstCofinsVO>(ExpressionList.New(() =>
                    cstCofinsDestino.Id));

                var cstIcmsDestino = new EfdCstIcmsVO();
                cstIcmsDestino = this.txtCstIcmsDestino.GetEntity<EfdCstIcmsVO>(ExpressionList.New(() =>
                    cstIcmsDestino.Id));

                // These ids are filled only inside the invoice branches, for the log. They stay
                // null, and print empty, when the field was empty or neither invoice checkbox is
                // checked. When both checkboxes are checked, both branches assign the same values.
                double? cfopIdOrigem = null;
                string cstIcmsIdOrigem = null;
                string cstPisIdOrigem = null;
                string cstCofinsIdOrigem = null;

                double? cfopIdDestino = null;
                string cstIcmsIdDestino = null;
                // Turns the typed percentage into a multiplier: 18 becomes 0.18 here and is
                // multiplied back to 18 when stored in IcmsPercentual. The PIS and COFINS rates
                // below follow the same rule.
                decimal icmsPercentualDestino = this.txtIcmsPercentualDestino.GetDecimalValue() / 100;

                string cstPisIdDestino = null;
                decimal pisPercentualDestino = this.txtPisPercentualDestino.GetDecimalValue() / 100;

                string cstCofinsIdDestino = null;
                decimal confinsPercentualDestino = this.txtCofinsPercentualDestino.GetDecimalValue() / 100;

                // SE MARCADO NF PROPRIA
                if (this.chkNotasProprias.Checked)
                {
                    // Own-invoice branch. updateNFP can only receive the header CFOP, while
                    // updateNFPIten collects the item CST, base, value and rate assignments. Each
                    // Set returns the builder and is reassigned, so assignments accumulate in the
                    // order written.
                    var notaFiscalPropria = new NotaFiscalPropriaVO();
                    var notaFiscalPropriaItem = new NotaFiscalPropriaItemVO();

                    DBUpdateQuery updateNFP = DBQuery.Update(notaFiscalPropria.TableAttribute.Name);
                    DBUpdateQuery updateNFPIten = DBQuery.Update(notaFiscalPropriaItem.TableAttribute.Name);

                    // The destination CFOP goes to header and items alike; cfopIdDestino keeps it
                    // for the log.
                    if (cfopDestino != null)
                    {
                        cfopIdDestino = cfopDestino.Id;

                        updateNFP = updateNFP.Set(
                            DBField.Field(() => notaFiscalPropria.Cfop),
                            DBConst.Int32(cfopDestino.Id));

                        updateNFPIten = updateNFPIten.Set(
                            DBField.Field(() => notaFiscalPropriaItem.Cfop),
                            DBConst.Int32(cfopDestino.Id));
                    }

                    // CST ICMS exists only at item level here; the header gets no CST assignment.
                    if (cstIcmsDestino != null)
                    {
                        cstIcmsIdDestino = cstIcmsDestino.Id;

                        updateNFPIten = updateNFPIten.Set(
                            DBField.Field(() => notaFiscalPropriaItem.CstIcms),
                            DBConst.String(cstIcmsDestino.Id));
                    }

                    // Recalculation follows the radio, not the CST field. Example:
                    // ValorTotalLiquido 200 and a typed rate of 18 give BaseCalculoIcms 200,
                    // IcmsValor 200 × 0.18 = 36 and IcmsPercentual 18. A typed rate of 0 gives
                    // base 0, value 0 and rate 0.
                    if(!this.radioManterIcms.Checked)
                    {
                        if (icmsPercentualDestino > 0)
                        {
                            updateNFPIten = updateNFPIten.Set(DBField.Field(() => notaFiscalPropriaItem.BaseCalculoIcms),
                                DBField.Field(() => notaFiscalPropriaItem.ValorTotalLiquido));
                        }
                        else
                        {
                            // A rate of 0 or below forces the base to 0, while the value still
                            // comes from the multiplication that follows.
                            updateNFPIten = updateNFPIten.Set(DBField.Field(() => notaFiscalPropriaItem.BaseCalculoIcms),
                                DBConst.Int32(0));
                        }

                        updateNFPIten = updateNFPIten.Set(DBField.Field(() => notaFiscalPropriaItem.IcmsValor),
                            DBCalc.Times(
                                DBField.Field(() => notaFiscalPropriaItem.ValorTotalLiquido),
                                DBConst.Decimal(icmsPercentualDestino)));

                        updateNFPIten = updateNFPIten.Set(
                            DBField.Field(() => notaFiscalPropriaItem.IcmsPercentual),
                            DBConst.Decimal(icmsPercentualDestino * 100));
                    }

                    // Like CST ICMS, this is an item column only, and the id is recorded for the
                    // log.
                    if (cstPisDestino != null)
                    {
                        cstPisIdDestino = cstPisDestino.Id;

                        updateNFPIten = updateNFPIten.Set(
                            DBField.Field(() => notaFiscalPropriaItem.CstPis),
                            DBConst.String(cstPisDestino.Id));
                    }

                    // PIS repeats the ICMS steps and adds chkPisSomarIcmsSt, which puts
                    // IcmsStValor into both base and value. Example: ValorTotalLiquido 200,
                    // IcmsStValor 20 and rate 1.65 give base 220 and PisValor 220 × 0.0165 = 3.63.
                    // With the box unchecked, the base is 200 and the value 3.30.
                    if(!this.radioManterPis.Checked)
                    {
                        if (pisPercentualDestino > 0)
                        {
                            if (!this.chkPisSomarIcmsSt.Checked)
                            {
                                updateNFPIten = updateNFPIten.Set(DBField.Field(() => notaFiscalPropriaItem.BaseCalculoPis),
                                    DBField.Field(() => notaFiscalPropriaItem.ValorTotalLiquido));
                            }
                            else
                            {
                                updateNFPIten = updateNFPIten.Set(DBField.Field(() => notaFiscalPropriaItem.BaseCalculoPis),
                                    DBCalc.Plus(
                                        DBField.Field(() => notaFiscalPropriaItem.ValorTotalLiquido),
                                        DBField.Field(() => notaFiscalPropriaItem.IcmsStValor)
                                ));
                            }
                        }
                        else
                        {
                            // With a rate of 0 or below, the base is 0 whatever chkPisSomarIcmsSt
                            // says. The value below then comes out as 0 for a zero rate.
                            updateNFPIten = updateNFPIten.Set(DBField.Field(() => notaFiscalPropriaItem.BaseCalculoPis),
                                DBConst.Int32(0));
                        }

                        // The value is built inside SQL from each row's own ValorTotalLiquido and
                        // IcmsStValor, not from values read into the page, so every item gets its
                        // own figure.
                        if (!this.chkPisSomarIcmsSt.Checked)
                        {
                            updateNFPIten = updateNFPIten.Set(DBField.Field(() => notaFiscalPropriaItem.PisValor),
                                DBCalc.Times(
                                    DBField.Field(() => notaFiscalPropriaItem.ValorTotalLiquido),
                                    DBConst.Decimal(pisPercentualDestino)
                            ));
                        }
                        else
                        {
                            updateNFPIten = updateNFPIten.Set(DBField.Field(() => notaFiscalPropriaItem.PisValor),
                                DBCalc.Times(
                                    DBCalc.Plus(
                                        DBField.Field(() => notaFiscalPropriaItem.ValorTotalLiquido),
                                        DBField.Field(() => notaFiscalPropriaItem.IcmsStValor)
                                    ),
                                    DBConst.Decimal(pisPercentualDestino)
                            ));
                        }

                        // Stores the typed percentage, for example 1.65, by multiplying the
                        // fraction back by 100.
                        updateNFPIten = updateNFPIten.Set(
                            DBField.Field(() => notaFiscalPropriaItem.PisPercentual),
                            DBConst.Decimal(pisPercentualDestino * 100));
                    }

                    // Item-only CST assignment, recorded for the log like the other CSTs.
                    if (cstCofinsDestino != null)
                    {
                        cstCofinsIdDestino = cstCofinsDestino.Id;

                        updateNFPIten = updateNFPIten.Set(
                            DBField.Field(() => notaFiscalPropriaItem.CstCofins),
                            DBConst.String(cstCofinsDestino.Id));
                    }

                    // COFINS mirrors PIS, using chkCofinsSomarIcmsSt. Example: ValorTotalLiquido
                    // 200 and rate 7.6 give base 200 and CofinsValor 200 × 0.076 = 15.20. With
                    // IcmsStValor 20 added, the base is 220 and the value 16.72.
                    if(!this.radioManterCofins.Checked)
                    {
                        if (confinsPercentualDestino > 0)
                        {
                            if (!this.chkCofinsSomarIcmsSt.Checked)
                            {
                                updateNFPIten = updateNFPIten.Set(DBField.Field(() => notaFiscalPropriaItem.BaseCalculoCofins),
                                    DBField.Field(() => notaFiscalPropriaItem.ValorTotalLiquido));
                            }
                            else
                            {
                                updateNFPIten = updateNFPIten.Set(DBField.Field(() => notaFiscalPropriaItem.BaseCalculoCofins),
                                    DBCalc.Plus(
                                        DBField.Field(() => notaFiscalPropriaItem.ValorTotalLiquido),
                                        DBField.Field(() => notaFiscalPropriaItem.IcmsStValor)
                                ));
                            }
                        }
                        else
                        {
                            updateNFPIten = updateNFPIten.Set(DBField.Field(() => notaFiscalPropriaItem.BaseCalculoCofins),
                                DBConst.Int32(0));
                        }


                        if (!this.chkCofinsSomarIcmsSt.Checked)
                        {
                            updateNFPIten = updateNFPIten.Set(DBField.Field(() => notaFiscalPropriaItem.CofinsValor),
                                DBCalc.Times(
                                    DBField.Field(() => notaFiscalPropriaItem.ValorTotalLiquido),
                                    DBConst.Decimal(confinsPercentualDestino)
                            ));
                        }
                        else
                        {
                            updateNFPIten = updateNFPIten.Set(DBField.Field(() => notaFiscalPropriaItem.CofinsValor),
                                DBCalc.Times(
                                    DBCalc.Plus(
                                        DBField.Field(() => notaFiscalPropriaItem.ValorTotalLiquido),
                                        DBField.Field(() => notaFiscalPropriaItem.IcmsStValor)
                                    ),
                                    DBConst.Decimal(confinsPercentualDestino)
                            ));
                        }

                        updateNFPIten = updateNFPIten.Set(
                            DBField.Field(() => notaFiscalPropriaItem.CofinsPercentual),
                            DBConst.Decimal(confinsPercentualDestino * 100));
                    }

                    // Headers are limited to notes emitted in the range; the origin CFOP condition
                    // is appended later with AndWhere.
                    updateNFP = updateNFP.Where(DBComparison.Between(
                        DBField.Field(() => notaFiscalPropria.DataEmissao, notaFiscalPropria),
                        DBConst.Date(dataInicial),
                        DBConst.Date(dataFinal))
                    );

                    // Correlated EXISTS that ties each item to its header by Numero, Serie, Modelo
                    // and Empresa, with the header emitted in the range. It does not test Estado,
                    // so notes in every state qualify.
                    DBSelectQuery notasPropriaRejeitadasPeriodo =
                        DBQuery
                        .Select()
                            .Field(DBField.Field(() => notaFiscalPropria.DataEmissao))
                        .From(notaFiscalPropria)
                        .Where(DBField.Field(() => notaFiscalPropriaItem.NotaFiscalPropria.Numero, notaFiscalPropriaItem)
                            == DBField.Field(() => notaFiscalPropria.Numero)
                        )
                        .AndWhere(DBField.Field(() => notaFiscalPropriaItem.NotaFiscalPropria.Serie, notaFiscalPropriaItem)
                            == DBField.Field(() => notaFiscalPropria.Serie)
                        )
                        .AndWhere(DBField.Field(() => notaFiscalPropriaItem.NotaFiscalPropria.Modelo.Id, notaFiscalPropriaItem)
                            == DBField.Field(() => notaFiscalPropria.Modelo.Id, notaFiscalPropria)
                        )
                        .AndWhere(DBField.Field(() => notaFiscalPropriaItem.NotaFiscalPropria.Empresa.Id, notaFiscalPropriaItem)
                            == DBField.Field(() => notaFiscalPropria.Empresa.Id, notaFiscalPropria)
                        )
                        .AndWhere(DBComparison.Between(
                            DBField.Field(() => notaFiscalPropriaItem.NotaFiscalPropria.DataEmissao, notaFiscalPropria),
                            DBConst.Date(dataInicial),
                            DBConst.Date(dataFinal)
                        ));

                    // Apart from the origin filters added below, this EXISTS is the item
                    // statement's only condition.
                    updateNFPIten = updateNFPIten.Where(DBComparison.Exists(notasPropriaRejeitadasPeriodo));

                    // An UPDATE's WHERE is judged on the values a row holds before the update. So
                    // filtering on an origin code while assigning a destination code in the same
                    // statement matches rows by their old code. The header and item CFOP filters
                    // are independent: a header can match while some of its items do not, and the
                    // reverse.
                    if (cfopOrigem != null)
                    {
                        cfopIdOrigem = cfopOrigem.Id;

                        updateNFP = updateNFP.AndWhere(
                            DBField.Field(() => notaFiscalPropria.Cfop.Id, notaFiscalPropria),
                            Compare.Equal,
                            DBConst.Int32(cfopOrigem.Id));

                        updateNFPIten = updateNFPIten.AndWhere(
                            DBField.Field(() => notaFiscalPropriaItem.Cfop.Id, notaFiscalPropriaItem),
                            Compare.Equal,
                            DBConst.Int32(cfopOrigem.Id));
                    }

                    // The PIS, COFINS and ICMS origin CSTs filter items only; headers are selected
                    // by date and CFOP alone.
                    if (cstPisOrigem != null)
                    {
                        cstPisIdOrigem = cstPisOrigem.Id;

                        updateNFPIten = updateNFPIten.AndWhere(
                            DBField.Field(() => notaFiscalPropriaItem.CstPis.Id, notaFiscalPropriaItem),
                            Compare.Equal,
                            DBConst.String(cstPisOrigem.Id));
                    }

                    if (cstCofinsOrigem != null)
                    {
                        cstCofinsIdOrigem = cstCofinsOrigem.Id;

                        updateNFPIten = updateNFPIten.AndWhere(
                            DBField.Field(() => notaFiscalPropriaItem.CstCofins.Id, notaFiscalPropriaItem),
                            Compare.Equal,
                            DBConst.String(cstCofinsOrigem.Id));
                    }

                    if (cstIcmsOrigem != null)
                    {
                        cstIcmsIdOrigem = cstIcmsOrigem.Id;

                        updateNFPIten = updateNFPIten.AndWhere(
                            DBField.Field(() => notaFiscalPropriaItem.CstIcms.Id, notaFiscalPropriaItem),
                            Compare.Equal,
                            DBConst.String(cstIcmsOrigem.Id));
                    }

                    // Each builder runs only when AssignSet is non-null. updateNFP receives a Set
                    // only when a destination CFOP was chosen, so without one the header statement
                    // is skipped. Header and items run in separate transactions, so if the item
                    // statement fails, the header CFOP change is already committed.
                    if (updateNFP.AssignSet != null) ExecuteStatement(updateNFP);
                    if (updateNFPIten.AssignSet != null) ExecuteStatement(updateNFPIten);

                    // Recomputes header totals for every note emitted in the range, whatever the
                    // origin filters matched. Each item column is summed over the note's items
                    // joined on Numero, Serie, Modelo and Empresa. Running after the item update
                    // lets the sums see the new values. A note with no items gets NULL, since SUM
                    // over no rows is NULL. ICMS ST totals are not part of this statement.
                    var updateNFPHeader = DBQuery.Update(notaFiscalPropria.TableAttribute.Name)
                        .Set(
                            DBField.Field(() => notaFiscalPropria.BaseCalculoIcmsValor),
                            DBQuery.Select(true)
                                .Sum(DBField.Field(() => notaFiscalPropriaItem.BaseCalculoIcms))
                                .From(notaFiscalPropriaItem)
                                .Where(DBField.Field(() => notaFiscalPropriaItem.NotaFiscalPropria.Numero, notaFiscalPropriaItem)
                                    == DBField.Field(() => notaFiscalPropria.Numero)
                                )
                                .AndWhere(DBField.Field(() => notaFiscalPropriaItem.NotaFiscalPropria.Serie, notaFiscalPropriaItem)
                                    == DBField.Field(() => notaFiscalPropria.Serie)
                                )
                                .AndWhere(DBField.Field(() => notaFiscalPropriaItem.NotaFiscalPropria.Modelo.Id, notaFiscalPropriaItem)
                                    == DBField.Field(() => notaFiscalPropria.Modelo.Id, notaFiscalPropria)
                                )
                                .AndWhere(DBField.Field(() => notaFiscalPropriaItem.NotaFiscalPropria.Empresa.Id, notaFiscalPropriaItem)
                                    == DBField.Field(() => notaFiscalPropria.Empresa.Id, notaFiscalPropria)
                                ))
                        .Set(
                            DBField.Field(() => notaFiscalPropria.IcmsValor),
                            DBQuery.Select(true)
                                .Sum(DBField.Field(() => notaFiscalPropriaItem.IcmsValor))
                                .From(notaFiscalPropriaItem)
                                .Where(DBField.Field(() => notaFiscalPropriaItem.NotaFiscalPropria.Numero, notaFiscalPropriaItem)
                                    == DBField.Field(() => notaFiscalPropria.Numero)
                                )
                                .AndWhere(DBField.Field(() => notaFiscalPropriaItem.NotaFiscalPropria.Serie, notaFiscalPropriaItem)
                                    == DBField.Field(() => notaFiscalPropria.Serie)
                                )
                                .AndWhere(DBField.Field(() => notaFiscalPropriaItem.NotaFiscalPropria.Modelo.Id, notaFiscalPropriaItem)
                                    == DBField.Field(() => notaFiscalPropria.Modelo.Id, notaFiscalPropria)
                                )
                                .AndWhere(DBField.Field(() => notaFiscalPropriaItem.NotaFiscalPropria.Empresa.Id, notaFiscalPropriaItem)
                                    == DBField.Field(() => notaFiscalPropria.Empresa.Id, notaFiscalPropria)
                                ))
                        .Set(
                            DBField.Field(() => notaFiscalPropria.BaseCalculoPisValor),
                            DBQuery.Select(true)
                                .Sum(DBField.Field(() => notaFiscalPropriaItem.BaseCalculoPis))
                                .From(notaFiscalPropriaItem)
                                .Where(DBField.Field(() => notaFiscalPropriaItem.NotaFiscalPropria.Numero, notaFiscalPropriaItem)
                                    == DBField.Field(() => notaFiscalPropria.Numero)
                                )
                                .AndWhere(DBField.Field(() => notaFiscalPropriaItem.NotaFiscalPropria.Serie, notaFiscalPropriaItem)
                                    == DBField.Field(() => notaFiscalPropria.Serie)
                                )
                                .AndWhere(DBField.Field(() => notaFiscalPropriaItem.NotaFiscalPropria.Modelo.Id, notaFiscalPropriaItem)
                                    == DBField.Field(() => notaFiscalPropria.Modelo.Id, notaFiscalPropria)
                                )
                                .AndWhere(DBField.Field(() => notaFiscalPropriaItem.NotaFiscalPropria.Empresa.Id, notaFiscalPropriaItem)
                                    == DBField.Field(() => notaFiscalPropria.Empresa.Id, notaFiscalPropria)
                                ))
                        .Set(
                            DBField.Field(() => notaFiscalPropria.PisValor),
                            DBQuery.Select(true)
                                .Sum(DBField.Field(() => notaFiscalPropriaItem.PisValor))
                                .From(notaFiscalPropriaItem)
                                .Where(DBField.Field(() => notaFiscalPropriaItem.NotaFiscalPropria.Numero, notaFiscalPropriaItem)
                                    == DBField.Field(() => notaFiscalPropria.Numero)
                                )
                                .AndWhere(DBField.Field(() => notaFiscalPropriaItem.NotaFiscalPropria.Serie, notaFiscalPropriaItem)
                                    == DBField.Field(() => notaFiscalPropria.Serie)
                                )
                                .AndWhere(DBField.Field(() => notaFiscalPropriaItem.NotaFiscalPropria.Modelo.Id, notaFiscalPropriaItem)
                                    == DBField.Field(() => notaFiscalPropria.Modelo.Id, notaFiscalPropria)
                                )
                                .AndWhere(DBField.Field(() => notaFiscalPropriaItem.NotaFiscalPropria.Empresa.Id, notaFiscalPropriaItem)
                                    == DBField.Field(() => notaFiscalPropria.Empresa.Id, notaFiscalPropria)
                                ))
                        .Set(
                            DBField.Field(() => notaFiscalPropria.BaseCalculoCofinsValor),
                            DBQuery.Select(true)
                                .Sum(DBField.Field(() => notaFiscalPropriaItem.BaseCalculoCofins))
                                .From(notaFiscalPropriaItem)
                                .Where(DBField.Field(() => notaFiscalPropriaItem.NotaFiscalPropria.Numero, notaFiscalPropriaItem)
                                    == DBField.Field(() => notaFiscalPropria.Numero)
                                )
                                .AndWhere(DBField.Field(() => notaFiscalPropriaItem.NotaFiscalPropria.Serie, notaFiscalPropriaItem)
                                    == DBField.Field(() => notaFiscalPropria.Serie)
                                )
                                .AndWhere(DBField.Field(() => notaFiscalPropriaItem.NotaFiscalPropria.Modelo.Id, notaFiscalPropriaItem)
                                    == DBField.Field(() => notaFiscalPropria.Modelo.Id, notaFiscalPropria)
                                )
                                .AndWhere(DBField.Field(() => notaFiscalPropriaItem.NotaFiscalPropria.Empresa.Id, notaFiscalPropriaItem)
                                    == DBField.Field(() => notaFiscalPropria.Empresa.Id, notaFiscalPropria)
                                ))
                        .Set(
                            DBField.Field(() => notaFiscalPropria.CofinsValor),
                            DBQuery.Select(true)
                                .Sum(DBField.Field(() => notaFiscalPropriaItem.CofinsValor))
                                .From(notaFiscalPropriaItem)
                                .Where(DBField.Field(() => notaFiscalPropriaItem.NotaFiscalPropria.Numero, notaFiscalPropriaItem)
                                    == DBField.Field(() => notaFiscalPropria.Numero)
                                )
                                .AndWhere(DBField.Field(() => notaFiscalPropriaItem.NotaFiscalPropria.Serie, notaFiscalPropriaItem)
                                    == DBField.Field(() => notaFiscalPropria.Serie)
                                )
                                .AndWhere(DBField.Field(() => notaFiscalPropriaItem.NotaFiscalPropria.Modelo.Id, notaFiscalPropriaItem)
                                    == DBField.Field(() => notaFiscalPropria.Modelo.Id, notaFiscalPropria)
                                )
                                .AndWhere(DBField.Field(() => notaFiscalPropriaItem.NotaFiscalPropria.Empresa.Id, notaFiscalPropriaItem)
                                    == DBField.Field(() => notaFiscalPropria.Empresa.Id, notaFiscalPropria)
                                ))
                        .Set(
                            DBField.Field(() => notaFiscalPropria.BaseCalculoIpiValor),
                            DBQuery.Select(true)
                                .Sum(DBField.Field(() => notaFiscalPropriaItem.BaseCalculoIpi))
                                .From(notaFiscalPropriaItem)
                                .Where(DBField.Field(() => notaFiscalPropriaItem.NotaFiscalPropria.Numero, notaFiscalPropriaItem)
                                    == DBField.Field(() => notaFiscalPropria.Numero)
                                )
                                .AndWhere(DBField.Field(() => notaFiscalPropriaItem.NotaFiscalPropria.Serie, notaFiscalPropriaItem)
                                    == DBField.Field(() => notaFiscalPropria.Serie)
                                )
                                .AndWhere(DBField.Field(() => notaFiscalPropriaItem.NotaFiscalPropria.Modelo.Id, notaFiscalPropriaItem)
                                    == DBField.Field(() => notaFiscalPropria.Modelo.Id, notaFiscalPropria)
                                )
                                .AndWhere(DBField.Field(() => notaFiscalPropriaItem.NotaFiscalPropria.Empresa.Id, notaFiscalPropriaItem)
                                    == DBField.Field(() => notaFiscalPropria.Empresa.Id, notaFiscalPropria)
                                ))
                        .Set(
                            DBField.Field(() => notaFiscalPropria.IpiValor),
                            DBQuery.Select(true)
                                .Sum(DBField.Field(() => notaFiscalPropriaItem.IpiValor))
                                .From(notaFiscalPropriaItem)
                                .Where(DBField.Field(() => notaFiscalPropriaItem.NotaFiscalPropria.Numero, notaFiscalPropriaItem)
                                    == DBField.Field(() => notaFiscalPropria.Numero)
                                )
                                .AndWhere(DBField.Field(() => notaFiscalPropriaItem.NotaFiscalPropria.Serie, notaFiscalPropriaItem)
                                    == DBField.Field(() => notaFiscalPropria.Serie)
                                )
                                .AndWhere(DBField.Field(() => notaFiscalPropriaItem.NotaFiscalPropria.Modelo.Id, notaFiscalPropriaItem)
                                    == DBField.Field(() => notaFiscalPropria.Modelo.Id, notaFiscalPropria)
                                )
                                .AndWhere(DBField.Field(() => notaFiscalPropriaItem.NotaFiscalPropria.Empresa.Id, notaFiscalPropriaItem)
                                    == DBField.Field(() => notaFiscalPropria.Empresa.Id, notaFiscalPropria)
                                ))
                        .Where(DBComparison.Between(
                            DBField.Field(() => notaFiscalPropria.DataEmissao, notaFiscalPropria),
                            DBConst.Date(dataInicial),
                            DBConst.Date(dataFinal))
                    );

                    // Runs whenever this branch runs, even if no item assignment was made.
                    ExecuteStatement(updateNFPHeader);
                }

                // SE MARCADO NF FORNECEDOR
                if (this.chkNotasFornecedor.Checked)
                {
                    // Supplier branch, step for step the same as the own-invoice branch. It
                    // selects notes by DataLancamento instead of DataEmissao and adds Pessoa to
                    // every item-to-header match.
                    var notaFiscalFornecedor = new NotaFiscalFornecedorVO();
                    var notaFiscalFornecedorItem = new NotaFiscalFornecedorItemVO();

                    var updateNFF =
                        DBQuery.Update(notaFiscalFornecedor.TableAttribute.Name);

                    var updateNFFIten =
                        DBQuery.Update(notaFiscalFornecedorItem.TableAttribute.Name);

                    if (cfopDestino != null)
                    {
                        cfopIdDestino = cfopDestino.Id;

                        updateNFF = updateNFF.Set(
                            DBField.Field(() => notaFiscalFornecedor.Cfop),
                            DBConst.Int32(cfopDestino.Id));

                        updateNFFIten = updateNFFIten.Set(
                            DBField.Field(() => notaFiscalFornecedorItem.Cfop),
                            DBConst.Int32(cfopDestino.Id));
                    }

                    if (cstIcmsDestino != null)
                    {
                        cstIcmsIdDestino = cstIcmsDestino.Id;

                        updateNFFIten = updateNFFIten.Set(
                            DBField.Field(() => notaFiscalFornecedorItem.CstIcms),
                            DBConst.String(cstIcmsDestino.Id));
                    }

                    if(!this.radioManterIcms.Checked)
                    {
                        if (icmsPercentualDestino > 0)
                        {
                            updateNFFIten = updateNFFIten.Set(DBField.Field(() => notaFiscalFornecedorItem.BaseCalculoIcms),
                                DBField.Field(() => notaFiscalFornecedorItem.ValorTotalLiquido));
                        }
                        else
                        {
                            updateNFFIten = updateNFFIten.Set(DBField.Field(() => notaFiscalFornecedorItem.BaseCalculoIcms),
                                DBConst.Int32(0));
                        }

                        updateNFFIten = updateNFFIten.Set(DBField.Field(() => notaFiscalFornecedorItem.IcmsValor),
                            DBCalc.Times(
                                DBField.Field(() => notaFiscalFornecedorItem.ValorTotalLiquido),
                                DBConst.Decimal(icmsPercentualDestino)));

                        updateNFFIten = updateNFFIten.Set(
                            DBField.Field(() => notaFiscalFornecedorItem.IcmsPercentual),
                            DBConst.Decimal(icmsPercentualDestino * 100));
                    }

                    if (cstPisDestino != null)
                    {
                        cstPisIdDestino = cstPisDestino.Id;

                        updateNFFIten = updateNFFIten.Set(
                            DBField.Field(() => notaFiscalFornecedorItem.CstPis),
                            DBConst.String(cstPisDestino.Id));
                    }

                    if(!this.radioManterPis.Checked)
                    {
                        if (pisPercentualDestino > 0)
                        {
                            if (!this.chkPisSomarIcmsSt.Checked)
                            {
                                updateNFFIten = updateNFFIten.Set(DBField.Field(() => notaFiscalFornecedorItem.BaseCalculoPis),
                                    DBField.Field(() => notaFiscalFornecedorItem.ValorTotalLiquido));
                            }
                            else
                            {
                                updateNFFIten = updateNFFIten.Set(DBField.Field(() => notaFiscalFornecedorItem.BaseCalculoPis),
                                    DBCalc.Plus(
                                        DBField.Field(() => notaFiscalFornecedorItem.ValorTotalLiquido),
                                        DBField.Field(() => notaFiscalFornecedorItem.IcmsStValor)
                                ));
                            }
                        }
                        else
                        {
                            updateNFFIten = updateNFFIten.Set(DBField.Field(() => notaFiscalFornecedorItem.BaseCalculoPis),
                                DBConst.Int32(0));
                        }

                        if (!this.chkPisSomarIcmsSt.Checked)
                        {
                            updateNFFIten = updateNFFIten.Set(DBField.Field(() => notaFiscalFornecedorItem.PisValor),
                                DBCalc.Times(
                                    DBField.Field(() => notaFiscalFornecedorItem.ValorTotalLiquido),
                                    DBConst.Decimal(pisPercentualDestino)
                            ));
                        }
                        else
                        {
                            updateNFFIten = updateNFFIten.Set(DBField.Field(() => notaFiscalFornecedorItem.PisValor),
                                DBCalc.Times(
                                    DBCalc.Plus(
                                        DBField.Field(() => notaFiscalFornecedorItem.ValorTotalLiquido),
                                        DBField.Field(() => notaFiscalFornecedorItem.IcmsStValor)
                                    ),
                                    DBConst.Decimal(pisPercentualDestino)
                            ));
                        }

                        updateNFFIten = updateNFFIten.Set(
                            DBField.Field(() => notaFiscalFornecedorItem.PisPercentual),
                            DBConst.Decimal(pisPercentualDestino * 100));
                    }


                    if (cstCofinsDestino != null)
                    {
                        cstCofinsIdDestino = cstCofinsDestino.Id;

                        updateNFFIten = updateNFFIten.Set(
                           DBField.Field(() => notaFiscalFornecedorItem.CstCofins),
                           DBConst.String(cstCofinsDestino.Id));
                    }

                    if(!this.radioManterCofins.Checked)
                    {
                        if (confinsPercentualDestino > 0)
                        {
                            if (!this.chkCofinsSomarIcmsSt.Checked)
                            {
                                updateNFFIten = updateNFFIten.Set(DBField.Field(() => notaFiscalFornecedorItem.BaseCalculoCofins),
                                    DBField.Field(() => notaFiscalFornecedorItem.ValorTotalLiquido));
                            }
                            else
                            {
                                updateNFFIten = updateNFFIten.Set(DBField.Field(() => notaFiscalFornecedorItem.BaseCalculoCofins),
                                    DBCalc.Plus(
                                        DBField.Field(() => notaFiscalFornecedorItem.ValorTotalLiquido),
                                        DBField.Field(() => notaFiscalFornecedorItem.IcmsStValor)
                                ));
                            }
                        }
                        else
                        {
                            updateNFFIten = updateNFFIten.Set(DBField.Field(() => notaFiscalFornecedorItem.BaseCalculoCofins),
                                DBConst.Int32(0));
                        }

                        if (!this.chkCofinsSomarIcmsSt.Checked)
                        {
                            updateNFFIten = updateNFFIten.Set(DBField.Field(() => notaFiscalFornecedorItem.CofinsValor),
                                DBCalc.Times(
                                    DBField.Field(() => notaFiscalFornecedorItem.ValorTotalLiquido),
                                    DBConst.Decimal(confinsPercentualDestino)
                            ));
                        }
                        else
                        {
                            updateNFFIten = updateNFFIten.Set(DBField.Field(() => notaFiscalFornecedorItem.CofinsValor),
                                DBCalc.Times(
                                    DBCalc.Plus(
                                        DBField.Field(() => notaFiscalFornecedorItem.ValorTotalLiquido),
                                        DBField.Field(() => notaFiscalFornecedorItem.IcmsStValor)
                                    ),
                                    DBConst.Decimal(confinsPercentualDestino)
                            ));
                        }

                        updateNFFIten = updateNFFIten.Set(
                            DBField.Field(() => notaFiscalFornecedorItem.CofinsPercentual),
                            DBConst.Decimal(confinsPercentualDestino * 100));
                    }

                    // Supplier headers are limited by DataLancamento; the origin CFOP condition is
                    // appended later.
                    updateNFF = updateNFF.Where(DBComparison.Between(
                        DBField.Field(() => notaFiscalFornecedor.DataLancamento, notaFiscalFornecedor),
                        DBConst.Date(dataInicial),
                        DBConst.Date(dataFinal))
                    );

                    // Correlated EXISTS that matches items to headers on Numero, Serie, Modelo,
                    // Pessoa and Empresa, with DataLancamento in the range. It does not test any
                    // state column.
                    var notasFornecedorRejeitadasPeriodo =
                        DBQuery
                        .Select()
                            .Field(DBField.Field(() => notaFiscalFornecedor.DataLancamento))
                        .From(notaFiscalFornecedor)
                        .Where(DBField.Field(() => notaFiscalFornecedorItem.NotaFiscalFornecedor.Numero, notaFiscalFornecedorItem)
                            == DBField.Field(() => notaFiscalFornecedor.Numero)
                        )
                        .AndWhere(DBField.Field(() => notaFiscalFornecedorItem.NotaFiscalFornecedor.Serie, notaFiscalFornecedorItem)
                            == DBField.Field(() => notaFiscalFornecedor.Serie)
                        )
                        .AndWhere(DBField.Field(() => notaFiscalFornecedorItem.NotaFiscalFornecedor.Modelo.Id, notaFiscalFornecedorItem)
                            == DBField.Field(() => notaFiscalFornecedor.Modelo.Id, notaFiscalFornecedor)
                        )
                        .AndWhere(DBField.Field(() => notaFiscalFornecedorItem.NotaFiscalFornecedor.Pessoa.Id, notaFiscalFornecedorItem)
                            == DBField.Field(() => notaFiscalFornecedor.Pessoa.Id, notaFiscalFornecedor)
                        )
                        .AndWhere(DBField.Field(() => notaFiscalFornecedorItem.NotaFiscalFornecedor.Empresa.Id, notaFiscalFornecedorItem)
                            == DBField.Field(() => notaFiscalFornecedor.Empresa.Id, notaFiscalFornecedor)
                        )
                        .AndWhere(DBComparison.Between(
                            DBField.Field(() => notaFiscalFornecedorItem.NotaFiscalFornecedor.DataLancamento, notaFiscalFornecedor),
                            DBConst.Date(dataInicial),
                            DBConst.Date(dataFinal)
                        ));

                    updateNFFIten = updateNFFIten.Where(DBComparison.Exists(notasFornecedorRejeitadasPeriodo));

                    if (cfopOrigem != null)
                    {
                        cfopIdOrigem = cfopOrigem.Id;

                        updateNFF = updateNFF.AndWhere(
                            DBField.Field(() => notaFiscalFornecedor.Cfop.Id, notaFiscalFornecedor),
                            Compare.Equal,
                            DBConst.Int32(cfopOrigem.Id));

                        updateNFFIten = updateNFFIten.AndWhere(
                            DBField.Field(() => notaFiscalFornecedorItem.Cfop.Id, notaFiscalFornecedorItem),
                            Compare.Equal,
                            DBConst.Int32(cfopOrigem.Id));
                    }

                    if (cstPisOrigem != null)
                    {
                        cstPisIdOrigem = cstPisOrigem.Id;

                        updateNFFIten = updateNFFIten.AndWhere(
                            DBField.Field(() => notaFiscalFornecedorItem.CstPis.Id, notaFiscalFornecedorItem),
                            Compare.Equal,
                            DBConst.String(cstPisOrigem.Id));
                    }

                    if (cstCofinsOrigem != null)
                    {
                        cstCofinsIdOrigem = cstCofinsOrigem.Id;

                        updateNFFIten = updateNFFIten.AndWhere(
                            DBField.Field(() => notaFiscalFornecedorItem.CstCofins.Id, notaFiscalFornecedorItem),
                            Compare.Equal,
                            DBConst.String(cstCofinsOrigem.Id));
                    }

                    if (cstIcmsOrigem != null)
                    {
                        cstIcmsIdOrigem = cstIcmsOrigem.Id;

                        updateNFFIten = updateNFFIten.AndWhere(
                            DBField.Field(() => notaFiscalFornecedorItem.CstIcms.Id, notaFiscalFornecedorItem),
                            Compare.Equal,
                            DBConst.String(cstIcmsOrigem.Id));
                    }

                    // Same rule as for own invoices: each statement runs in its own transaction,
                    // and only when it has assignments.
                    if (updateNFF.AssignSet != null) ExecuteStatement(updateNFF);
                    if (updateNFFIten.AssignSet != null) ExecuteStatement(updateNFFIten);

                    // Supplier header totals, matched also on Pessoa. It refreshes
                    // BaseCalculoIcmsValor, IcmsValor, PisValor, CofinsValor and IpiValor. Unlike
                    // the own-invoice version, it leaves the PIS, COFINS and IPI base totals as
                    // stored.
                    var updateNFPHeader = DBQuery.Update(notaFiscalFornecedor.TableAttribute.Name)
                        .Set(
                            DBField.Field(() => notaFiscalFornecedor.BaseCalculoIcmsValor),
                            DBQuery.Select(true)
                                .Sum(DBField.Field(() => notaFiscalFornecedorItem.BaseCalculoIcms))
                                .From(notaFiscalFornecedorItem)
                                .Where(DBField.Field(() => notaFiscalFornecedorItem.NotaFiscalFornecedor.Numero, notaFiscalFornecedorItem)
                                    == DBField.Field(() => notaFiscalFornecedor.Numero)
                                )
                                .AndWhere(DBField.Field(() => notaFiscalFornecedorItem.NotaFiscalFornecedor.Serie, notaFiscalFornecedorItem)
                                    == DBField.Field(() => notaFiscalFornecedor.Serie)
                                )
                                .AndWhere(DBField.Field(() => notaFiscalFornecedorItem.NotaFiscalFornecedor.Modelo.Id, notaFiscalFornecedorItem)
                                    == DBField.Field(() => notaFiscalFornecedor.Modelo.Id, notaFiscalFornecedor)
                                )
                                .AndWhere(DBField.Field(() => notaFiscalFornecedorItem.NotaFiscalFornecedor.Pessoa.Id, notaFiscalFornecedorItem)
                                    == DBField.Field(() => notaFiscalFornecedor.Pessoa.Id, notaFiscalFornecedor)
                                )
                                .AndWhere(DBField.Field(() => notaFiscalFornecedorItem.NotaFiscalFornecedor.Empresa.Id, notaFiscalFornecedorItem)
                                    == DBField.Field(() => notaFiscalFornecedor.Empresa.Id, notaFiscalFornecedor)
                                ))
                        .Set(
                            DBField.Field(() => notaFiscalFornecedor.IcmsValor),
                            DBQuery.Select(true)
                                .Sum(DBField.Field(() => notaFiscalFornecedorItem.IcmsValor))
                                .From(notaFiscalFornecedorItem)
                                .Where(DBField.Field(() => notaFiscalFornecedorItem.NotaFiscalFornecedor.Numero, notaFiscalFornecedorItem)
                                    == DBField.Field(() => notaFiscalFornecedor.Numero)
                                )
                                .AndWhere(DBField.Field(() => notaFiscalFornecedorItem.NotaFiscalFornecedor.Serie, notaFiscalFornecedorItem)
                                    == DBField.Field(() => notaFiscalFornecedor.Serie)
                                )
                                .AndWhere(DBField.Field(() => notaFiscalFornecedorItem.NotaFiscalFornecedor.Modelo.Id, notaFiscalFornecedorItem)
                                    == DBField.Field(() => notaFiscalFornecedor.Modelo.Id, notaFiscalFornecedor)
                                )
                                .AndWhere(DBField.Field(() => notaFiscalFornecedorItem.NotaFiscalFornecedor.Pessoa.Id, notaFiscalFornecedorItem)
                                    == DBField.Field(() => notaFiscalFornecedor.Pessoa.Id, notaFiscalFornecedor)
                                )
                                .AndWhere(DBField.Field(() => notaFiscalFornecedorItem.NotaFiscalFornecedor.Empresa.Id, notaFiscalFornecedorItem)
                                    == DBField.Field(() => notaFiscalFornecedor.Empresa.Id, notaFiscalFornecedor)
                                ))
                        .Set(
                            DBField.Field(() => notaFiscalFornecedor.PisValor),
                            DBQuery.Select(true)
                                .Sum(DBField.Field(() => notaFiscalFornecedorItem.PisValor))
                                .From(notaFiscalFornecedorItem)
                                .Where(DBField.Field(() => notaFiscalFornecedorItem.NotaFiscalFornecedor.Numero, notaFiscalFornecedorItem)
                                    == DBField.Field(() => notaFiscalFornecedor.Numero)
                                )
                                .AndWhere(DBField.Field(() => notaFiscalFornecedorItem.NotaFiscalFornecedor.Serie, notaFiscalFornecedorItem)
                                    == DBField.Field(() => notaFiscalFornecedor.Serie)
                                )
                                .AndWhere(DBField.Field(() => notaFiscalFornecedorItem.NotaFiscalFornecedor.Modelo.Id, notaFiscalFornecedorItem)
                                    == DBField.Field(() => notaFiscalFornecedor.Modelo.Id, notaFiscalFornecedor)
                                )
                                .AndWhere(DBField.Field(() => notaFiscalFornecedorItem.NotaFiscalFornecedor.Pessoa.Id, notaFiscalFornecedorItem)
                                    == DBField.Field(() => notaFiscalFornecedor.Pessoa.Id, notaFiscalFornecedor)
                                )
                                .AndWhere(DBField.Field(() => notaFiscalFornecedorItem.NotaFiscalFornecedor.Empresa.Id, notaFiscalFornecedorItem)
                                    == DBField.Field(() => notaFiscalFornecedor.Empresa.Id, notaFiscalFornecedor)
                                ))
                        .Set(
                            DBField.Field(() => notaFiscalFornecedor.CofinsValor),
                            DBQuery.Select(true)
                                .Sum(DBField.Field(() => notaFiscalFornecedorItem.CofinsValor))
                                .From(notaFiscalFornecedorItem)
                                .Where(DBField.Field(() => notaFiscalFornecedorItem.NotaFiscalFornecedor.Numero, notaFiscalFornecedorItem)
                                    == DBField.Field(() => notaFiscalFornecedor.Numero)
                                )
                                .AndWhere(DBField.Field(() => notaFiscalFornecedorItem.NotaFiscalFornecedor.Serie, notaFiscalFornecedorItem)
                                    == DBField.Field(() => notaFiscalFornecedor.Serie)
                                )
                                .AndWhere(DBField.Field(() => notaFiscalFornecedorItem.NotaFiscalFornecedor.Modelo.Id, notaFiscalFornecedorItem)
                                    == DBField.Field(() => notaFiscalFornecedor.Modelo.Id, notaFiscalFornecedor)
                                )
                                .AndWhere(DBField.Field(() => notaFiscalFornecedorItem.NotaFiscalFornecedor.Pessoa.Id, notaFiscalFornecedorItem)
                                    == DBField.Field(() => notaFiscalFornecedor.Pessoa.Id, notaFiscalFornecedor)
                                )
                                .AndWhere(DBField.Field(() => notaFiscalFornecedorItem.NotaFiscalFornecedor.Empresa.Id, notaFiscalFornecedorItem)
                                    == DBField.Field(() => notaFiscalFornecedor.Empresa.Id, notaFiscalFornecedor)
                                ))
                            .Set(
                            DBField.Field(() => notaFiscalFornecedor.IpiValor),
                            DBQuery.Select(true)
                                .Sum(DBField.Field(() => notaFiscalFornecedorItem.IpiValor))
                                .From(notaFiscalFornecedorItem)
                                .Where(DBField.Field(() => notaFiscalFornecedorItem.NotaFiscalFornecedor.Numero, notaFiscalFornecedorItem)
                                    == DBField.Field(() => notaFiscalFornecedor.Numero)
                                )
                                .AndWhere(DBField.Field(() => notaFiscalFornecedorItem.NotaFiscalFornecedor.Serie, notaFiscalFornecedorItem)
                                    == DBField.Field(() => notaFiscalFornecedor.Serie)
                                )
                                .AndWhere(DBField.Field(() => notaFiscalFornecedorItem.NotaFiscalFornecedor.Modelo.Id, notaFiscalFornecedorItem)
                                    == DBField.Field(() => notaFiscalFornecedor.Modelo.Id, notaFiscalFornecedor)
                                )
                                .AndWhere(DBField.Field(() => notaFiscalFornecedorItem.NotaFiscalFornecedor.Pessoa.Id, notaFiscalFornecedorItem)
                                    == DBField.Field(() => notaFiscalFornecedor.Pessoa.Id, notaFiscalFornecedor)
                                )
                                .AndWhere(DBField.Field(() => notaFiscalFornecedorItem.NotaFiscalFornecedor.Empresa.Id, notaFiscalFornecedorItem)
                                    == DBField.Field(() => notaFiscalFornecedor.Empresa.Id, notaFiscalFornecedor)
                                ))
                        .Where(DBComparison.Between(
                            DBField.Field(() => notaFiscalFornecedor.DataLancamento, notaFiscalFornecedor),
                            DBConst.Date(dataInicial),
                            DBConst.Date(dataFinal))
                    );

                    ExecuteStatement(updateNFPHeader);
                }

                // The log text is built after both branches, from the recorded ids and the radio
                // states. It is written even when neither invoice checkbox was checked.
                StringBuilder builderOrigem = new StringBuilder();
                builderOrigem.AppendLine($"Origem");
                builderOrigem.AppendLine($"Data Inicial: {dataInicial:dd/MM/yyyy}");
                builderOrigem.AppendLine($"Data Final: {dataFinal:dd/MM/yyyy}");
                // cfopIdOrigem is a nullable double formatted with 0, so it prints without
                // decimals, or empty when null. The CST ids are strings, which ignore the 00
                // specifier and print as stored, or empty when null.
                builderOrigem.AppendLine($"CFOP: {cfopIdOrigem:0}");
                builderOrigem.AppendLine($"CST ICMS: {cstIcmsIdOrigem:00}");
                builderOrigem.AppendLine($"CST PIS: {cstPisIdOrigem:00}");
                builderOrigem.AppendLine($"CST COFINS: {cstCofinsIdOrigem:00}");
                builderOrigem.AppendLine($"NF Propria: {FormaterUtils.FormatBoolean(this.chkNotasProprias.Checked)}");
                builderOrigem.AppendLine($"NF Fornecedor: {FormaterUtils.FormatBoolean(this.chkNotasFornecedor.Checked)}");

                StringBuilder builderDestino = new StringBuilder();
                builderDestino.AppendLine($"Destino");
                builderDestino.AppendLine($"Data Inicial: {dataInicial:dd/MM/yyyy}");
                builderDestino.AppendLine($"Data Final: {dataFinal:dd/MM/yyyy}");
                builderDestino.AppendLine($"CFOP: {cfopIdDestino:0}");
                builderDestino.AppendLine($"CST ICMS: {cstIcmsIdDestino:00}");
                builderDestino.AppendLine($"CST PIS: {cstPisIdDestino:00}");
                builderDestino.AppendLine($"CST COFINS: {cstCofinsIdDestino:00}");
                // Only the three Manter radios are logged; the typed rates and the SomarIcmsSt
                // checkboxes do not appear in the log text.
                builderDestino.AppendLine($"Manter Base/Valor ICMS: {FormaterUtils.FormatBoolean(this.radioManterIcms.Checked)}");
                builderDestino.AppendLine($"Manter Base/Valor PIS: {FormaterUtils.FormatBoolean(this.radioManterPis.Checked)}");
                builderDestino.AppendLine($"Manter Base/Valor COFINS: {FormaterUtils.FormatBoolean(this.radioManterCofins.Checked)}");

                var correcaoFiscalLog = new CorrecaoFiscalLogVO();
                correcaoFiscalLog.Empresa = empresa;
                correcaoFiscalLog.Usuario = usuario;
                correcaoFiscalLog.DataHora = DateTime.Now;
                correcaoFiscalLog.OrigemLog = builderOrigem.ToString();
                correcaoFiscalLog.DestinoLog = builderDestino.ToString();
                // Saved after every statement has committed, in its own operation. When a
                // statement throws, the catch reports it and no log row is written, while
                // statements committed before it stay applied.
                correcaoFiscalLog.SaveSingleOperation();

                // Shown only after the log row has been saved.
                ControlUtils.ShowMessageBox("Correção fiscal aplicada com sucesso.");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #endregion

        #region Métodos de Apoio

        /// <summary>
        /// Runs one builder-made UPDATE in a fresh entity manager and transaction, rendering the
        /// SQL with that manager's DatabaseSqlBuilder. Any exception is rolled back and rethrown to
        /// the caller's catch, and the using block disposes the manager on both paths. Consecutive
        /// calls therefore commit independently of each other.
        /// </summary>
        private void ExecuteStatement(DBUpdateQuery updateQuery)
        {
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    entityManager.BeginTransaction();

                    string command = updateQuery.ToSQLString(entityManager.DatabaseSqlBuilder(), false);
                    entityManager.ExecuteStatement(command);

                    entityManager.CommitTransaction();
                }
                catch
                {
                    entityManager.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Raw-text counterpart. The whole string, with every statement it contains, runs and
        /// commits as one unit, which the rule actions rely on for their multi-statement constants.
        /// </summary>
        private void ExecuteStatement(string command)
        {
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    entityManager.BeginTransaction();

                    entityManager.ExecuteStatement(command);

                    entityManager.CommitTransaction();
                }
                catch
                {
                    entityManager.RollbackTransaction();
                    throw;
                }
            }
        }

        #endregion

        /// <summary>
        /// Hides Page.Master with a typed version for Buttons. The cast throws InvalidCastException
        /// when the master page is of another type, and yields null when there is none.
        /// </summary>
        public new WMGenericBase Master
        {
            get { return (WMGenericBase)base.Master; }
        }

        #region SQL

        /// <summary>
        /// The first two statements rewrite own-invoice items from the tax rule on the item's
        /// packaging. RT is the rule in PE.cRegraTributaria, and RTIM is the optional rule in
        /// PE.cRegraTributariaModuloCalreLia, read through OUTER APPLY, which yields NULL columns
        /// when no such rule exists. COALESCE then falls back to RT column by column. The first
        /// statement uses the Saida columns for item CFOPs with IsForaUF = 0, the second the
        /// SaidaFora columns for IsForaUF = 1, both requiring the other listed flags to be 0. Items
        /// failing the INNER JOINs or flags keep their values. The third statement re-sums header
        /// totals, ICMS ST included, for the range.
        /// </summary>
        public const string NF_PROPRIA_REGRA_SQL =
        @"
            UPDATE NFI
            SET
	            NFI.cCstIcms = COALESCE(RTIM.cCstIcmsSaida, RT.cCstIcmsSaida),
	            NFI.BaseCalculoIcms =
	            CASE
		            WHEN NFI.ReducaoIcmsPercentual > 0 THEN
			            ((100 - NFI.ReducaoIcmsPercentual) / 100) * IIF(COALESCE(RTIM.AliquotaIcmsSaida, RT.AliquotaIcmsSaida) > 0, NFI.ValorTotalLiquido, 0)
		            ELSE
			            IIF(COALESCE(RTIM.AliquotaIcmsSaida, RT.AliquotaIcmsSaida) > 0, NFI.ValorTotalLiquido, 0)
	            END,
	            NFI.IcmsValor =
	            CASE
		            WHEN NFI.ReducaoIcmsPercentual > 0 THEN
			            ((100 - NFI.ReducaoIcmsPercentual) / 100) * IIF(COALESCE(RTIM.AliquotaIcmsSaida, RT.AliquotaIcmsSaida) > 0, NFI.ValorTotalLiquido, 0) * (COALESCE(RTIM.AliquotaIcmsSaida, RT.AliquotaIcmsSaida) / 100)
		            ELSE
			            IIF(COALESCE(RTIM.AliquotaIcmsSaida, RT.AliquotaIcmsSaida) > 0, NFI.ValorTotalLiquido, 0) * (COALESCE(RTIM.AliquotaIcmsSaida, RT.AliquotaIcmsSaida) / 100)
	            END,
	            NFI.IcmsPercentual = COALESCE(RTIM.AliquotaIcmsSaida, RT.AliquotaIcmsSaida),

	            NFI.cCstPis = COALESCE(RTIM.cCstPisSaida, RT.cCstPisSaida),
	            NFI.BaseCalculoPis = IIF(COALESCE(RTIM.AliquotaPisSaida, RT.AliquotaPisSaida) > 0, NFI.ValorTotalLiquido, 0),
	            NFI.PisValor = IIF(COALESCE(RTIM.AliquotaPisSaida, RT.AliquotaPisSaida) > 0, NFI.ValorTotalLiquido, 0) * (COALESCE(RTIM.AliquotaPisSaida, RT.AliquotaPisSaida) / 100),
	            NFI.PisPercentual = COALESCE(RTIM.AliquotaPisSaida, RT.AliquotaPisSaida),
    
	            NFI.cCstCofins = COALESCE(RTIM.cCstCofinsSaida, RT.cCstCofinsSaida),
	            NFI.BaseCalculoCofins = IIF(COALESCE(RTIM.AliquotaCofinsSaida, RT.AliquotaCofinsSaida) > 0, NFI.ValorTotalLiquido, 0),
	            NFI.CofinsValor = IIF(COALESCE(RTIM.AliquotaCofinsSaida, RT.AliquotaCofinsSaida) > 0, NFI.ValorTotalLiquido, 0) * (COALESCE(RTIM.AliquotaCofinsSaida, RT.AliquotaCofinsSaida) / 100),
	            NFI.CofinsPercentual = COALESCE(RTIM.AliquotaCofinsSaida, RT.AliquotaCofinsSaida)
            FROM TbOpr_NotaFiscalPropriaItem NFI
            INNER JOIN TbOpr_NotaFiscalPropria NF ON
	            NF.cEmpresa = NFI.cEmpresa
	            AND NF.cNotaFiscalModelo = NFI.cNotaFiscalModelo
	            AND NF.Serie = NFI.Serie
	            AND NF.Numero = NFI.Numero
            INNER JOIN TbCad_EFD_CFOP CNFI ON CNFI.cCfop = NFI.cCfop
            INNER JOIN TbCad_EFD_CFOP CNF ON CNF.cCfop = NF.cCfop
            INNER JOIN TbCad_ProdutoEmbalagem PE ON PE.cProdutoEmbalagem = NFI.cProdutoEmbalagem
            INNER JOIN TbCad_RegraTributaria RT ON RT.cRegraTributaria = PE.cRegraTributaria
            OUTER APPLY (
	            SELECT TOP 1
		            RTIM.cCstIcmsSaida,
		            RTIM.AliquotaIcmsSaida,
		            RTIM.cCstPisSaida,
		            RTIM.AliquotaPisSaida,
		            RTIM.cCstCofinsSaida,
		            RTIM.AliquotaCofinsSaida
	            FROM TbCad_RegraTributaria RTIM
	            WHERE
		            RTIM.cRegraTributaria = PE.cRegraTributariaModuloCalreLia
            ) AS RTIM

            WHERE
	            CNFI.IsEntrada = 0
	            AND CNFI.IsDevolucao = 0
	            AND CNFI.IsConsumo = 0
	            AND CNFI.IsComodato = 0
	            AND CNFI.IsExterior = 0
	            AND CNFI.IsForaUF = 0
	            AND CNFI.IsReferenciado = 0
	            AND CNFI.IsVendaEntregaFutura = 0
	            AND CNFI.IsVendaRetirada = 0
	            AND CAST(NF.DataEmissao AS DATE) BETWEEN {0} AND {1};

            UPDATE NFI
            SET
	            NFI.cCstIcms = COALESCE(RTIM.cCstIcmsSaidaFora, RT.cCstIcmsSaidaFora),
	            NFI.BaseCalculoIcms =
	            CASE
		            WHEN NFI.ReducaoIcmsPercentual > 0 THEN
			            ((100 - NFI.ReducaoIcmsPercentual) / 100) * IIF(COALESCE(RTIM.AliquotaIcmsSaidaFora, RT.AliquotaIcmsSaidaFora) > 0, NFI.ValorTotalLiquido, 0)
		            ELSE
			            IIF(COALESCE(RTIM.AliquotaIcmsSaidaFora, RT.AliquotaIcmsSaidaFora) > 0, NFI.ValorTotalLiquido, 0)
	            END,
	            NFI.IcmsValor =
	            CASE
		            WHEN NFI.ReducaoIcmsPercentual > 0 THEN
			            ((100 - NFI.ReducaoIcmsPercentual) / 100) * IIF(COALESCE(RTIM.AliquotaIcmsSaidaFora, RT.AliquotaIcmsSaidaFora) > 0, NFI.ValorTotalLiquido, 0) * (COALESCE(RTIM.AliquotaIcmsSaidaFora, RT.AliquotaIcmsSaidaFora) / 100)
		            ELSE
			            IIF(COALESCE(RTIM.AliquotaIcmsSaidaFora, RT.AliquotaIcmsSaidaFora) > 0, NFI.ValorTotalLiquido, 0) * (COALESCE(RTIM.AliquotaIcmsSaidaFora, RT.AliquotaIcmsSaidaFora) / 100)
	            END,
	            NFI.IcmsPercentual = COALESCE(RTIM.AliquotaIcmsSaidaFora, RT.AliquotaIcmsSaidaFora),
    
	            NFI.cCstPis = COALESCE(RTIM.cCstPisSaidaFora, RT.cCstPisSaidaFora),
	            NFI.BaseCalculoPis = IIF(COALESCE(RTIM.AliquotaPisSaidaFora, RT.AliquotaPisSaidaFora) > 0, NFI.ValorTotalLiquido, 0),
	            NFI.PisValor = IIF(COALESCE(RTIM.AliquotaPisSaidaFora, RT.AliquotaPisSaidaFora) > 0, NFI.ValorTotalLiquido, 0) * (COALESCE(RTIM.AliquotaPisSaidaFora, RT.AliquotaPisSaidaFora) / 100),
	            NFI.PisPercentual = COALESCE(RTIM.AliquotaPisSaidaFora, RT.AliquotaPisSaidaFora),
    
	            NFI.cCstCofins = COALESCE(RTIM.cCstCofinsSaidaFora, RT.cCstCofinsSaidaFora),
	            NFI.BaseCalculoCofins = IIF(COALESCE(RTIM.AliquotaCofinsSaidaFora, RT.AliquotaCofinsSaidaFora) > 0, NFI.ValorTotalLiquido, 0),
	            NFI.CofinsValor = IIF(COALESCE(RTIM.AliquotaCofinsSaidaFora, RT.AliquotaCofinsSaidaFora) > 0, NFI.ValorTotalLiquido, 0) * (COALESCE(RTIM.AliquotaCofinsSaidaFora, RT.AliquotaCofinsSaidaFora) / 100),
	            NFI.CofinsPercentual = COALESCE(RTIM.AliquotaCofinsSaidaFora, RT.AliquotaCofinsSaidaFora)
            FROM TbOpr_NotaFiscalPropriaItem NFI
            INNER JOIN TbOpr_NotaFiscalPropria NF ON
	            NF.cEmpresa = NFI.cEmpresa
	            AND NF.cNotaFiscalModelo = NFI.cNotaFiscalModelo
	            AND NF.Serie = NFI.Serie
	            AND NF.Numero = NFI.Numero
            INNER JOIN TbCad_EFD_CFOP CNFI ON CNFI.cCfop = NFI.cCfop
            INNER JOIN TbCad_EFD_CFOP CNF ON CNF.cCfop = NF.cCfop
            INNER JOIN TbCad_ProdutoEmbalagem PE ON PE.cProdutoEmbalagem = NFI.cProdutoEmbalagem
            INNER JOIN TbCad_RegraTributaria RT ON RT.cRegraTributaria = PE.cRegraTributaria
            OUTER APPLY (
	            SELECT TOP 1
		            RTIM.cCstIcmsSaidaFora,
		            RTIM.AliquotaIcmsSaidaFora,
		            RTIM.cCstPisSaidaFora,
		            RTIM.AliquotaPisSaidaFora,
		            RTIM.cCstCofinsSaidaFora,
		            RTIM.AliquotaCofinsSaidaFora
	            FROM TbCad_RegraTributaria RTIM
	            WHERE
		            RTIM.cRegraTributaria = PE.cRegraTributariaModuloCalreLia
            ) AS RTIM

            WHERE
	            CNFI.IsEntrada = 0
	            AND CNFI.IsDevolucao = 0
	            AND CNFI.IsConsumo = 0
	            AND CNFI.IsComodato = 0
	            AND CNFI.IsExterior = 0
	            AND CNFI.IsForaUF = 1
	            AND CNFI.IsReferenciado = 0
	            AND CNFI.IsVendaEntregaFutura = 0
	            AND CNFI.IsVendaRetirada = 0
	            AND CAST(NF.DataEmissao AS DATE) BETWEEN {0} AND {1};

            UPDATE TbOpr_NotaFiscalPropria SET		  
	            BaseCalculoIcmsValor = (SELECT SUM(I.BaseCalculoIcms) FROM TbOpr_NotaFiscalPropriaItem I 
	            WHERE I.cEmpresa = TbOpr_NotaFiscalPropria.cEmpresa
	            AND I.cNotaFiscalModelo = TbOpr_NotaFiscalPropria.cNotaFiscalModelo
	            AND I.Serie = TbOpr_NotaFiscalPropria.Serie
	            AND I.Numero = TbOpr_NotaFiscalPropria.Numero),
		  
	            IcmsValor = (SELECT SUM(I.IcmsValor) FROM TbOpr_NotaFiscalPropriaItem I 
	            WHERE I.cEmpresa = TbOpr_NotaFiscalPropria.cEmpresa
	            AND I.cNotaFiscalModelo = TbOpr_NotaFiscalPropria.cNotaFiscalModelo
	            AND I.Serie = TbOpr_NotaFiscalPropria.Serie
	            AND I.Numero = TbOpr_NotaFiscalPropria.Numero),
		  
	            BaseCalculoIcmsStValor = (SELECT SUM(I.BaseCalculoIcmsSt) FROM TbOpr_NotaFiscalPropriaItem I 
	            WHERE I.cEmpresa = TbOpr_NotaFiscalPropria.cEmpresa
	            AND I.cNotaFiscalModelo = TbOpr_NotaFiscalPropria.cNotaFiscalModelo
	            AND I.Serie = TbOpr_NotaFiscalPropria.Serie
	            AND I.Numero = TbOpr_NotaFiscalPropria.Numero),
		  
	            IcmsStValor = (SELECT SUM(I.IcmsStValor) FROM TbOpr_NotaFiscalPropriaItem I 
	            WHERE I.cEmpresa = TbOpr_NotaFiscalPropria.cEmpresa
	            AND I.cNotaFiscalModelo = TbOpr_NotaFiscalPropria.cNotaFiscalModelo
	            AND I.Serie = TbOpr_NotaFiscalPropria.Serie
	            AND I.Numero = TbOpr_NotaFiscalPropria.Numero),
    
	            BaseCalculoPisValor = (SELECT SUM(I.BaseCalculoPis) FROM TbOpr_NotaFiscalPropriaItem I 
	            WHERE I.cEmpresa = TbOpr_NotaFiscalPropria.cEmpresa
	            AND I.cNotaFiscalModelo = TbOpr_NotaFiscalPropria.cNotaFiscalModelo
	            AND I.Serie = TbOpr_NotaFiscalPropria.Serie
	            AND I.Numero = TbOpr_NotaFiscalPropria.Numero),
    
	            PisValor = (SELECT SUM(I.PisValor) FROM TbOpr_NotaFiscalPropriaItem I 
	            WHERE I.cEmpresa = TbOpr_NotaFiscalPropria.cEmpresa
	            AND I.cNotaFiscalModelo = TbOpr_NotaFiscalPropria.cNotaFiscalModelo
	            AND I.Serie = TbOpr_NotaFiscalPropria.Serie
	            AND I.Numero = TbOpr_NotaFiscalPropria.Numero),

	            BaseCalculoCofinsValor = (SELECT SUM(I.BaseCalculoCofins) FROM TbOpr_NotaFiscalPropriaItem I 
	            WHERE I.cEmpresa = TbOpr_NotaFiscalPropria.cEmpresa
	            AND I.cNotaFiscalModelo = TbOpr_NotaFiscalPropria.cNotaFiscalModelo
	            AND I.Serie = TbOpr_NotaFiscalPropria.Serie
	            AND I.Numero = TbOpr_NotaFiscalPropria.Numero),

	            CofinsValor = (SELECT SUM(I.CofinsValor) FROM TbOpr_NotaFiscalPropriaItem I 
	            WHERE I.cEmpresa = TbOpr_NotaFiscalPropria.cEmpresa
	            AND I.cNotaFiscalModelo = TbOpr_NotaFiscalPropria.cNotaFiscalModelo
	            AND I.Serie = TbOpr_NotaFiscalPropria.Serie
	            AND I.Numero = TbOpr_NotaFiscalPropria.Numero)
            WHERE
	            CAST(DataEmissao AS DATE) BETWEEN {0} AND {1};
        ";

        /// <summary>
        /// Items take CST and rates straight from the Entrada columns of RT, the rule on the item's
        /// packaging. There is no fallback rule, no ICMS reduction and no CFOP flag filter, so
        /// every item of a note whose DataLancamento falls in the range is rewritten, except where
        /// the INNER JOINs find no match. Example: ValorTotalLiquido 100.00 and AliquotaIcmsEntrada
        /// 12.00 give base 100.00 and IcmsValor 12.00. The header statement then re-sums the ICMS
        /// and ICMS ST base and value, PisValor and CofinsValor, matching items also on cPessoa.
        /// PIS and COFINS base totals stay as stored.
        /// </summary>
        public const string NF_FORNECEDOR_REGRA_SQL =
        @"
            UPDATE NFI
                SET
                    NFI.cCstIcms = RT.cCstIcmsEntrada,
                    NFI.BaseCalculoIcms = IIF(RT.AliquotaIcmsEntrada > 0, NFI.ValorTotalLiquido, 0),
                    NFI.IcmsValor = IIF(RT.AliquotaIcmsEntrada > 0, NFI.ValorTotalLiquido, 0) * (RT.AliquotaIcmsEntrada / 100),
                    NFI.IcmsPercentual = RT.AliquotaIcmsEntrada,
                    NFI.cCstPis = RT.cCstPisEntrada,
                    NFI.BaseCalculoPis = IIF(RT.AliquotaPisEntrada > 0, NFI.ValorTotalLiquido, 0),
                    NFI.PisValor = IIF(RT.AliquotaPisEntrada > 0, NFI.ValorTotalLiquido, 0) * (RT.AliquotaPisEntrada / 100),
                    NFI.PisPercentual = RT.AliquotaPisEntrada,
                    NFI.cCstCofins = RT.cCstCofinsEntrada,
                    NFI.BaseCalculoCofins = IIF(RT.AliquotaCofinsEntrada > 0, NFI.ValorTotalLiquido, 0),
                    NFI.CofinsValor = IIF(RT.AliquotaCofinsEntrada > 0, NFI.ValorTotalLiquido, 0) * (RT.AliquotaCofinsEntrada / 100),
                    NFI.CofinsPercentual = RT.AliquotaCofinsEntrada
                FROM TbOpr_NotaFiscalFornecedorItem NFI
                INNER JOIN TbOpr_NotaFiscalFornecedor NF ON
	                NF.cEmpresa = NFI.cEmpresa
	                AND NF.cPessoa = NFI.cPessoa
	                AND NF.cNotaFiscalModelo = NFI.cNotaFiscalModelo
	                AND NF.Serie = NFI.Serie
	                AND NF.Numero = NFI.Numero
                INNER JOIN TbCad_EFD_CFOP CNFI ON CNFI.cCfop = NFI.cCfop
                INNER JOIN TbCad_EFD_CFOP CNF ON CNF.cCfop = NF.cCfop
                INNER JOIN TbCad_ProdutoEmbalagem PE ON PE.cProdutoEmbalagem = NFI.cProdutoEmbalagem
                INNER JOIN TbCad_RegraTributaria RT ON RT.cRegraTributaria = PE.cRegraTributaria
                WHERE
	                NF.DataLancamento BETWEEN {0} AND {1}

            UPDATE TbOpr_NotaFiscalFornecedor SET 
	            BaseCalculoIcmsValor = (SELECT SUM(I.BaseCalculoIcms) FROM TbOpr_NotaFiscalFornecedorItem I 
	            WHERE I.cEmpresa = TbOpr_NotaFiscalFornecedor.cEmpresa
	            AND I.cPessoa = TbOpr_NotaFiscalFornecedor.cPessoa
	            AND I.cNotaFiscalModelo = TbOpr_NotaFiscalFornecedor.cNotaFiscalModelo
	            AND I.Serie = TbOpr_NotaFiscalFornecedor.Serie
	            AND I.Numero = TbOpr_NotaFiscalFornecedor.Numero),
		  
	            IcmsValor = (SELECT SUM(I.IcmsValor) FROM TbOpr_NotaFiscalFornecedorItem I 
	            WHERE I.cEmpresa = TbOpr_NotaFiscalFornecedor.cEmpresa
	            AND I.cPessoa = TbOpr_NotaFiscalFornecedor.cPessoa
	            AND I.cNotaFiscalModelo = TbOpr_NotaFiscalFornecedor.cNotaFiscalModelo
	            AND I.Serie = TbOpr_NotaFiscalFornecedor.Serie
	            AND I.Numero = TbOpr_NotaFiscalFornecedor.Numero),
		  
	            BaseCalculoIcmsStValor = (SELECT SUM(I.BaseCalculoIcmsSt) FROM TbOpr_NotaFiscalFornecedorItem I 
	            WHERE I.cEmpresa = TbOpr_NotaFiscalFornecedor.cEmpresa
	            AND I.cPessoa = TbOpr_NotaFiscalFornecedor.cPessoa
	            AND I.cNotaFiscalModelo = TbOpr_NotaFiscalFornecedor.cNotaFiscalModelo
	            AND I.Serie = TbOpr_NotaFiscalFornecedor.Serie
	            AND I.Numero = TbOpr_NotaFiscalFornecedor.Numero),
		  
	            IcmsStValor = (SELECT SUM(I.IcmsStValor) FROM TbOpr_NotaFiscalFornecedorItem I 
	            WHERE I.cEmpresa = TbOpr_NotaFiscalFornecedor.cEmpresa
	            AND I.cPessoa = TbOpr_NotaFiscalFornecedor.cPessoa
	            AND I.cNotaFiscalModelo = TbOpr_NotaFiscalFornecedor.cNotaFiscalModelo
	            AND I.Serie = TbOpr_NotaFiscalFornecedor.Serie
	            AND I.Numero = TbOpr_NotaFiscalFornecedor.Numero),
        
	            PisValor = (SELECT SUM(I.PisValor) FROM TbOpr_NotaFiscalFornecedorItem I 
	            WHERE I.cEmpresa = TbOpr_NotaFiscalFornecedor.cEmpresa 
	            AND I.cPessoa = TbOpr_NotaFiscalFornecedor.cPessoa
	            AND I.cNotaFiscalModelo = TbOpr_NotaFiscalFornecedor.cNotaFiscalModelo
	            AND I.Serie = TbOpr_NotaFiscalFornecedor.Serie
	            AND I.Numero = TbOpr_NotaFiscalFornecedor.Numero),
		  
	            CofinsValor = (SELECT SUM(I.CofinsValor) FROM TbOpr_NotaFiscalFornecedorItem I 
	            WHERE I.cEmpresa = TbOpr_NotaFiscalFornecedor.cEmpresa
	            AND I.cPessoa = TbOpr_NotaFiscalFornecedor.cPessoa
	            AND I.cNotaFiscalModelo = TbOpr_NotaFiscalFornecedor.cNotaFiscalModelo
	            AND I.Serie = TbOpr_NotaFiscalFornecedor.Serie
	            AND I.Numero = TbOpr_NotaFiscalFornecedor.Numero)
            WHERE
	            DataLancamento BETWEEN {0} AND {1}
        ";

        #endregion
    }
}
