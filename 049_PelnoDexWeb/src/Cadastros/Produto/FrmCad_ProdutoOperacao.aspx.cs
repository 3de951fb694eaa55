/*
 * Drives a product create/edit page built on a shared master page. Page_Load registers this page's
 * handlers on the master's lifecycle events, which then call back for form load, validation,
 * manual fill, manual save, dependent-record save and post-confirm work. Several child grids
 * (packagings, preferences, kit, observations, references, expiry) are linked to the product by
 * its primary key, and all but the references grid load it through the product cached in the
 * Produto field. When an NCM lookup completes on a postback and CEST is still empty, a SQL query
 * finds a CEST by trying shorter and shorter NCM prefixes. After confirmation, stock is
 * recalculated and a price-formation tab may be opened.
 */
using Dapper;
using Veltatec.Base.Utils;
using Veltatec.Business.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using Veltatec.Domain.Contracts;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Web.Gui.Enumeradores;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;

using Ext.Net;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Delegates;
using PelnoDex.Web.Gui.UserControls.Generic;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Validation;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Business.Preferencias.Usuario.Cadastro;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Enums.Estoque;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.Web.UI.Entity.Extensions;

namespace PelnoDex.Web.Cadastros.Produto
{
    public partial class FrmCad_ProdutoOperacao : WPGenerica
    {
        #region Atributos

        public const string CONSULTA_CEST_DO_NCM = @"DECLARE @Ncm VARCHAR(10) = @NcmParameter;
                SELECT
	                COALESCE(
		                (SELECT TOP 1 cCest FROM TbCad_EFD_CEST WHERE NCMs LIKE @Ncm OR NCMs LIKE '%,' + @Ncm OR NCMs LIKE @Ncm + ',%' OR NCMs LIKE '%,' + @Ncm + ',%'),
		                (SELECT TOP 1 cCest FROM TbCad_EFD_CEST WHERE NCMs LIKE LEFT(@Ncm, 7) OR NCMs LIKE '%,' + LEFT(@Ncm, 7) OR NCMs LIKE LEFT(@Ncm, 7) + ',%' OR NCMs LIKE '%,' + LEFT(@Ncm, 7) + ',%'),
		                (SELECT TOP 1 cCest FROM TbCad_EFD_CEST WHERE NCMs LIKE LEFT(@Ncm, 6) OR NCMs LIKE '%,' + LEFT(@Ncm, 6) OR NCMs LIKE LEFT(@Ncm, 6) + ',%' OR NCMs LIKE '%,' + LEFT(@Ncm, 6) + ',%'),
		                (SELECT TOP 1 cCest FROM TbCad_EFD_CEST WHERE NCMs LIKE LEFT(@Ncm, 5) OR NCMs LIKE '%,' + LEFT(@Ncm, 5) OR NCMs LIKE LEFT(@Ncm, 5) + ',%' OR NCMs LIKE '%,' + LEFT(@Ncm, 5) + ',%'),
		                (SELECT TOP 1 cCest FROM TbCad_EFD_CEST WHERE NCMs LIKE LEFT(@Ncm, 4) OR NCMs LIKE '%,' + LEFT(@Ncm, 4) OR NCMs LIKE LEFT(@Ncm, 4) + ',%' OR NCMs LIKE '%,' + LEFT(@Ncm, 4) + ',%'),
		                (SELECT TOP 1 cCest FROM TbCad_EFD_CEST WHERE NCMs LIKE LEFT(@Ncm, 2) OR NCMs LIKE '%,' + LEFT(@Ncm, 2) OR NCMs LIKE LEFT(@Ncm, 2) + ',%' OR NCMs LIKE '%,' + LEFT(@Ncm, 2) + ',%')
	                ) AS Cest";

        /// <summary>
        /// Product for the current page instance, filled lazily by GetProduto. A new page instance
        /// is created for each request, so this cache lasts for a single request.
        /// </summary>
        private ProdutoVO Produto;

        #endregion
        #region Propriedades

        /// <summary>
        /// Static, so the list is built once and then shared by every request in the application
        /// domain.
        /// </summary>
        private static List<string> produtoAccessPathList;
        /// <summary>
        /// Property paths that GetProduto passes to EntityUtils.GetEntityByCriteria when it loads
        /// the product.
        /// </summary>
        public static List<string> ProdutoAccessPathList
        {
            get
            {
                // This throwaway instance only lets the lambda name members. The paths come from
                // the expression, not from this object's values.
                var produto = new ProdutoVO();
                // Builds the list on the first call through the ??= pattern and returns the same
                // list afterwards. To load one more product property for this page, add its member
                // expression here.
                produtoAccessPathList = (produtoAccessPathList ?? (produtoAccessPathList = ExpressionProcessor.GetAccessPathList(() => ExpressionList.Fields(produto.Id, produto.Descricao, produto.Altura, produto.Ativo, produto.Caracteristicas, produto.ComissaoNaVendaPercentual, produto.Comprimento, produto.Cor, produto.DataAlteracao, produto.DataInativo, produto.UsuarioInativo.Id, produto.DescontoMaximoNaVendaPercentual, produto.DescricaoVenda, produto.EanUnidadeTributavel, produto.EstoqueMaximo, produto.EstoqueMinimo, produto.ExTipi, produto.Familia.Id, produto.Familia.Descricao, produto.Grupo.Id, produto.Grupo.Descricao, produto.IsCadastradoImportacaoXml, produto.IsCombustivel, produto.IsKit, produto.IsVendaApenasTributavel, produto.Largura, produto.Linha.Id, produto.Linha.Descricao, produto.Marca.Id, produto.Marca.Descricao, produto.Origem, produto.Modelo, produto.NCM.Id, produto.NCM.Descricao, produto.Cest.Id, produto.Cest.Descricao, produto.PermiteDescontoNaVenda, produto.PermiteDescricaoLivreNaVenda, produto.NaoPermiteVenda, produto.ApresentaDirbi, produto.Peso, produto.PrecoCompraUnidadeTributavel, produto.ProdutoAnp.Id, produto.ProdutoEmbalagemTributavel.Id, produto.Profundidade, produto.QtdeEmbalagemTributavel, produto.RegraTributariaUnidadeTributavel.Id, produto.Secao.Id, produto.Secao.Descricao, produto.CodigoBeneficioIcmsTabela5_2.Id, produto.CodigoBeneficioIcmsTabela5_2.Descricao, produto.SPEDTabela_4_3_10.Codigo, produto.SPEDTabela_4_3_10.Descricao, produto.SPEDTabela_4_3_11.Codigo, produto.SPEDTabela_4_3_11.Descricao, produto.SPEDTabela_4_3_12.Codigo, produto.SPEDTabela_4_3_12.Descricao, produto.SPEDTabela_4_3_13.Codigo, produto.SPEDTabela_4_3_13.Descricao, produto.SPEDTabela_4_3_14.Codigo, produto.SPEDTabela_4_3_14.Descricao, produto.SPEDTabela_4_3_15.Codigo, produto.SPEDTabela_4_3_15.Descricao, produto.SPEDTabela_4_3_16.Codigo, produto.SPEDTabela_4_3_16.Descricao, produto.SubGrupo.Id, produto.SubGrupo.Descricao, produto.UnidadeTributavel.Id, produto.UnidadeTributavel.Descricao, produto.FichaTecnicaProducao.Id, produto.InformacoesAdicionais))));
                return produtoAccessPathList;
            }
        }

        #endregion
        #region Métodos

        /// <summary>
        /// Runs on every request, postbacks included. A new page object is created each time, so
        /// every event subscription and delegate below has to be set up again on each request.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // These handlers are the page's only way into the master's save and load flow. A
            // handler that is not registered here is never called.
            Master.OnFrmLoad += new FrmLoadEventHandler(Master_OnFrmLoad);
            Master.OnValidateFormFields += new ValidateFormFieldsEventHandler(Master_OnValidateFormFields);
            Master.OnManualFillForm += new ManualOperationEventHandler(Master_OnManualFillForm);
            Master.OnManualSaveEntity += new ManualOperationEventHandler(Master_OnManualSaveEntity);
            Master.OnSaveEntityDependences += new EntityDependencesEventHandler(Master_SaveEntityDependences);
            Master.OnConfirmarFinalize += new ManualOperationEventHandler(Master_OnConfirmarFinalize);

            // Lets the master get the product through GetProduto, so it shares the cached Produto
            // instead of loading it separately.
            Master.GetCustomEntity = Master_GetCustomEntity;

            Master.MainTabPanel = tabPanel;

            // Each child grid gets a reference to the master. Every grid except
            // cadProdutoReferencia also gets GetFatherEntityCustom, so its parent product comes
            // from the same cached load.
            cadProdutoEmbalagem.Master = (System.Web.UI.MasterPage)Master;
            // Only the packaging grid gets the toolbar hook, which pre-fills the packaging
            // description from the product's description.
            cadProdutoEmbalagem.EntityDependenciesGrid.AfterItemToolbarClick += new UcCadGridUnpersistentPaginated.CadGridUnpersistentButtonActionEventHandler(cadProdutoEmbalagem_AfterItemToolbarClick);
            cadProdutoEmbalagem.EntityDependenciesGrid.EntityGridUnpersistent.GetFatherEntityCustom += GetFatherEntityCustom;

            cadProdutoEmbalagemPreferencia.Master = (System.Web.UI.MasterPage)Master;
            cadProdutoEmbalagemPreferencia.EntityDependenciesGrid.EntityGridUnpersistent.GetFatherEntityCustom += GetFatherEntityCustom;

            cadProdutoEmbalagemKit.Master = (System.Web.UI.MasterPage)Master;
            cadProdutoEmbalagemKit.EntityDependenciesGrid.EntityGridUnpersistent.GetFatherEntityCustom += GetFatherEntityCustom;

            cadProdutoEmbalagemObservacao.Master = (System.Web.UI.MasterPage)Master;
            cadProdutoEmbalagemObservacao.EntityDependenciesGrid.EntityGridUnpersistent.GetFatherEntityCustom += GetFatherEntityCustom;

            cadProdutoReferencia.Master = (System.Web.UI.MasterPage)Master;

            cadProdutoEmbalagemVencimento.Master = (System.Web.UI.MasterPage)Master;
            cadProdutoEmbalagemVencimento.EntityDependenciesGrid.EntityGridUnpersistent.GetFatherEntityCustom += GetFatherEntityCustom;

            // Default values are set only on the first render. On a postback, they would overwrite
            // what the user entered.
            if (!IsPostBack)
            {
                EmpresaVO empresa = PageUtils.GetEmpresaLogada(Page);

                if (Master.OperacaoTipoEnum == OperacaoTipoEnum.Incluir)
                {
                    // The preferences panel is disabled on insert.
                    pnlPreferencia.Disabled = true;

                    // A company-level preference decides whether new products start with "allow
                    // discount on sale" already checked.
                    bool isCadastrarProdutoComDescontoNaVendaHabilitado = PreferenciaEmpresaEstoqueBusiness.IsCadastrarProdutoComDescontoNaVendaHabilitado(empresa);
                    if (isCadastrarProdutoComDescontoNaVendaHabilitado)
                    {
                        ckbPermiteDescontoNaVenda.Checked = true;
                    }
                }

                // The kit and observation panels are shown only when the logged-in company has the
                // matching module in its enabled list.
                if (Core.Repository.ModulosPorEmpresa[empresa.PrimaryKey].Contains("ProdutoKit"))
                {
                    pnlKit.Hidden = false;
                }

                if (Core.Repository.ModulosPorEmpresa[empresa.PrimaryKey].Contains("Restaurante"))
                {
                    pnlObservacao.Hidden = false;
                }
            }
        }

        /// <summary>
        /// Opens a short-lived entity manager only for this lookup. After the first call,
        /// GetProduto returns the cached product without using it.
        /// </summary>
        private IEntity GetFatherEntityCustom(string primaryKey)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetProduto(em, primaryKey);
            }
        }

        /// <summary>
        /// Same load path as GetFatherEntityCustom, exposed to the master through GetCustomEntity.
        /// </summary>
        private PelnoDexEntity Master_GetCustomEntity(string primaryKey)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetProduto(em, primaryKey);
            }
        }

        /// <summary>
        /// Once Produto is loaded, later calls return it unchanged and ignore primaryKey. This
        /// assumes each page instance handles only one product.
        /// </summary>
        private PelnoDexEntity GetProduto(IEntityManager em, string primaryKey)
        {
            // Creates an empty instance so that DetachedCriteria.NewFromKeys has a typed object to
            // build the key criteria from.
            Produto = (Produto ?? (Produto = new ProdutoVO()));

            if (!Produto.IsLoaded)
            {
                // Replaces the placeholder with the entity returned from the query, restricted to
                // the paths in ProdutoAccessPathList.
                Produto = EntityUtils.GetEntityByCriteria(em, Produto, ProdutoAccessPathList, DetachedCriteria.NewFromKeys(Produto, primaryKey));
            }

            return Produto;
        }

        /// <summary>
        /// On edit, the packaging description is filled only when it is empty. It gets the product
        /// description plus the unit abbreviation, for example "Arroz" with unit "KG" becomes
        /// "Arroz - KG". On insert, it always gets the product description without a suffix. Any
        /// exception is shown to the user as an application error and is not rethrown.
        /// </summary>
        private void cadProdutoEmbalagem_AfterItemToolbarClick(CadGridUnpersistentButtonEventArgs args)
        {
            try
            {
                if (args.OperacaoTipoEnum == OperacaoTipoEnum.Editar)
                {
                    if (StringUtils.IsEmpty(cadProdutoEmbalagem.txtDescricao.Text))
                    {
                        cadProdutoEmbalagem.txtDescricao.SetTextValue(txtDescricao.Text, false);

                        ProdutoUnidadeVO produtoUnidade = new ProdutoUnidadeVO();
                        // Loads only Sigla for the selected unit. The null check below leaves the
                        // description without a suffix when no unit entity comes back.
                        produtoUnidade = cadProdutoEmbalagem.txtProdutoUnidade.GetEntity<ProdutoUnidadeVO>(ExpressionList.New<object>(() => produtoUnidade.Sigla));
                        if (produtoUnidade != null)
                        {
                            cadProdutoEmbalagem.txtDescricao.Text += $" - {produtoUnidade.Sigla}";
                        }
                    }
                }
                else if (args.OperacaoTipoEnum == OperacaoTipoEnum.Incluir)
                {
                    cadProdutoEmbalagem.txtDescricao.SetTextValue(txtDescricao.Text, false);
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Static and opens its own entity manager, so it does not depend on page state. It returns
        /// null when no prefix level of CONSULTA_CEST_DO_NCM matches.
        /// </summary>
        public static EfdCestVO GetCestFromNcm(string ncm)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                // The NCM goes through StringUtils.RemoveSimbols before it becomes the query
                // parameter.
                var ncmId = StringUtils.RemoveSimbols(ncm);
                var parametros = new { NcmParameter = ncmId };

                // Dapper returns a dynamic row. The outer SELECT always produces one row, so
                // FirstOrDefault is not null here, but its Cest value is null when no prefix
                // matched.
                var cestId = ((string)em.Connection.Query(CONSULTA_CEST_DO_NCM, parametros).FirstOrDefault().Cest);
                if (cestId != null)
                {
                    EfdCestVO cest = new EfdCestVO();
                    // Loads only Id and Descricao for the found code, which is enough for the CEST
                    // lookup field and its description text.
                    cest = EntityUtils.GetEntityByCriteria<EfdCestVO>(em, cest, ExpressionList.New<object>(() => cest.Id, () => cest.Descricao), DetachedCriteria.New(() => cest.Id == cestId));

                    return cest;
                }
            }

            return null;
        }

        /// <summary>
        /// Each SetDataColumn call binds a control to a ProdutoVO property through a lambda. The
        /// local produto only supplies member expressions, and its values are never read.
        /// </summary>
        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            args.IsFillTriggerWithoutQuery = true;

            ProdutoVO produto = new ProdutoVO();

            txtCodigo.SetDataColumn(() => produto.Id);
            txtDescricao.SetDataColumn(() => produto.Descricao);
            txtDescricaoVenda.SetDataColumn(() => produto.DescricaoVenda);
            txtCaracteristicas.SetDataColumn(() => produto.Caracteristicas);
            txtAltura.SetDataColumn(() => produto.Altura);
            txtLargura.SetDataColumn(() => produto.Largura);
            txtComprimento.SetDataColumn(() => produto.Comprimento);
            txtProfundidade.SetDataColumn(() => produto.Profundidade);
            txtPeso.SetDataColumn(() => produto.Peso);
            txtCor.SetDataColumn(() => produto.Cor);
            txtDataAlteracao.SetDataColumn(() => produto.DataAlteracao);

            // Passed to AddSearchComplete below as the entity type for NCM search results.
            EfdNcmVO efdNcm = new EfdNcmVO();

            txtNCM.SetDataColumn(() => produto.NCM);
            txtNCM.DefaultTextControl = this.txtNCMDescricao;
            txtNCM.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_NCM.aspx";
            // Trigger click and special key use the same two shared handlers as every other lookup
            // field on this form.
            txtNCM.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtNCM.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);
            // After an NCM is found, txtNCM_SearchComplete runs, and that can fill CEST
            // automatically.
            txtNCM.AddSearchComplete(efdNcm, txtNCM_SearchComplete, pnlClassificacao);

            txtCest.SetDataColumn(() => produto.Cest);
            txtCest.DefaultTextControl = this.txtCestDescricao;
            txtCest.ConsultaUrl = "~/Consultas/EFD/FrmConsulta_EFD_CEST.aspx";
            txtCest.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtCest.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            txtMarca.SetDataColumn(() => produto.Marca);
            txtMarca.DefaultTextControl = txtMarcaDescricao;
            txtMarca.ConsultaUrl = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoMarca.aspx";
            txtMarca.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtMarca.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            txtGrupo.SetDataColumn(() => produto.Grupo);
            txtGrupo.DefaultTextControl = txtGrupoDescricao;
            txtGrupo.ConsultaUrl = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoGrupo.aspx";
            txtGrupo.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtGrupo.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            txtSubGrupo.SetDataColumn(() => produto.SubGrupo);
            txtSubGrupo.DefaultTextControl = txtSubGrupoDescricao;
            txtSubGrupo.ConsultaUrl = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoSubGrupo.aspx";
            txtSubGrupo.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtSubGrupo.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            txtSecao.SetDataColumn(() => produto.Secao);
            txtSecao.DefaultTextControl = txtSecaoDedscricao;
            txtSecao.ConsultaUrl = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoSecao.aspx";
            txtSecao.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtSecao.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            txtFamilia.SetDataColumn(() => produto.Familia);
            txtFamilia.DefaultTextControl = txtFamiliaDescricao;
            txtFamilia.ConsultaUrl = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoFamilia.aspx";
            txtFamilia.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtFamilia.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            txtLinha.SetDataColumn(() => produto.Linha);
            txtLinha.DefaultTextControl = this.txtDescLinha;
            txtLinha.ConsultaUrl = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoLinha.aspx";
            txtLinha.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtLinha.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            txtEstoqueMaximo.SetDataColumn(() => produto.EstoqueMaximo);
            txtEstoqueMinimo.SetDataColumn(() => produto.EstoqueMinimo);

            ckbAtivo.SetDataColumn(() => produto.Ativo);
            ckbPermiteDescricaoLivreNaVenda.SetDataColumn(() => produto.PermiteDescricaoLivreNaVenda);
            chkVendaApenasTributavel.SetDataColumn(() => produto.IsVendaApenasTributavel);
            ckbPermiteDescontoNaVenda.SetDataColumn(() => produto.PermiteDescontoNaVenda);
            ckbNaoPermiteVenda.SetDataColumn(() => produto.NaoPermiteVenda);
            ckbApresentaDirbi.SetDataColumn(() => produto.ApresentaDirbi);
            txtDescontoMaximoNaVendaPercentual.SetDataColumn(() => produto.DescontoMaximoNaVendaPercentual);
            txtComissaoNaVendaPercentual.SetDataColumn(() => produto.ComissaoNaVendaPercentual);

            cmbOrigemMercadoria.SetDataColumn(() => produto.Origem);
            // The origin combo is filled from OrigemMercadoriaEnum on the first render only. The
            // data-column binding above is applied on every request.
            if (!IsPostBack)
            {
                cmbOrigemMercadoria.FillFromEnum<OrigemMercadoriaEnum>();
            }

            txtModelo.SetDataColumn(() => produto.Modelo);
            txtExTipi.SetDataColumn(() => produto.ExTipi);

            txtTabelaSPEDIcms5_2.SetDataColumn(() => produto.CodigoBeneficioIcmsTabela5_2);
            txtTabelaSPEDIcms5_2.DefaultTextControl = this.txtTabelaSPEDIcms5_2Descricao;
            txtTabelaSPEDIcms5_2.ConsultaUrl = "FrmCad_EFD_TabelaSpedIcms_5_2";
            txtTabelaSPEDIcms5_2.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtTabelaSPEDIcms5_2.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            txtTabela4310.SetDataColumn(() => produto.SPEDTabela_4_3_10);
            txtTabela4310.DefaultTextControl = this.txtTabela4310Descricao;
            txtTabela4310.ConsultaUrl = "~/Consultas/EFD/FrmConsulta_EFD_SPEDTabela_4_3_10.aspx";
            txtTabela4310.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtTabela4310.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            txtTabela4311.SetDataColumn(() => produto.SPEDTabela_4_3_11);
            txtTabela4311.DefaultTextControl = this.txtTabela4311Descricao;
            txtTabela4311.ConsultaUrl = "~/Consultas/EFD/FrmConsulta_EFD_SPEDTabela_4_3_11.aspx";
            txtTabela4311.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtTabela4311.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            txtTabela4312.SetDataColumn(() => produto.SPEDTabela_4_3_12);
            txtTabela4312.DefaultTextControl = this.txtTabela4312Descricao;
            txtTabela4312.ConsultaUrl = "~/Consultas/EFD/FrmConsulta_EFD_SPEDTabela_4_3_12.aspx";
            txtTabela4312.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtTabela4312.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            txtTabela4313.SetDataColumn(() => produto.SPEDTabela_4_3_13);
            txtTabela4313.DefaultTextControl = this.txtTabela4313Descricao;
            txtTabela4313.ConsultaUrl = "~/Consultas/EFD/FrmConsulta_EFD_SPEDTabela_4_3_13.aspx";
            txtTabela4313.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtTabela4313.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            txtTabela4314.SetDataColumn(() => produto.SPEDTabela_4_3_14);
            txtTabela4314.DefaultTextControl = this.txtTabela4314Descricao;
            txtTabela4314.ConsultaUrl = "~/Consultas/EFD/FrmConsulta_EFD_SPEDTabela_4_3_14.aspx";
            txtTabela4314.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtTabela4314.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            txtTabela4315.SetDataColumn(() => produto.SPEDTabela_4_3_15);
            txtTabela4315.DefaultTextControl = this.txtTabela4315Descricao;
            txtTabela4315.ConsultaUrl = "~/Consultas/EFD/FrmConsulta_EFD_SPEDTabela_4_3_15.aspx";
            txtTabela4315.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtTabela4315.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            txtTabela4316.SetDataColumn(() => produto.SPEDTabela_4_3_16);
            txtTabela4316.DefaultTextControl = this.txtTabela4316Descricao;
            txtTabela4316.ConsultaUrl = "~/Consultas/EFD/FrmConsulta_EFD_SPEDTabela_4_3_16.aspx";
            txtTabela4316.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtTabela4316.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            txtProdutoAnp.SetDataColumn(() => produto.ProdutoAnp);
            txtProdutoAnp.DefaultTextControl = this.txtProdutoAnpDescricao;
            txtProdutoAnp.ConsultaUrl = "~/Cadastros/PostoCombustivel/FrmConsulta_ProdutoAnp.aspx";
            txtProdutoAnp.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtProdutoAnp.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            txtInformacoesAdicionais.SetDataColumn(() => produto.InformacoesAdicionais);

            // New products start as active. This runs only on the first render, so a user who
            // unchecks the box keeps that choice.
            if (!IsPostBack)
            {
                if (Master.OperacaoTipoEnum == OperacaoTipoEnum.Incluir)
                {
                    ckbAtivo.Checked = true;
                }
            }
        }

        /// <summary>
        /// Fills CEST only when the CEST field is empty, so a user's choice is never overwritten,
        /// and only on postbacks, so the first render does not trigger it. The lookup uses the NCM
        /// entity's Id.
        /// </summary>
        private void txtNCM_SearchComplete(IEntity entity)
        {
            if (txtCest.IsEmpty && IsPostBack)
            {
                EfdNcmVO efdNcm = (EfdNcmVO)entity;

                EfdCestVO cest = GetCestFromNcm(efdNcm.Id);
                txtCest.SearchEntityWithoutSearch<EfdCestVO>(cest);
            }
        }

        /// <summary>
        /// Runs on save before the product is persisted. A missing tax packaging throws, which
        /// sends the exception up to the master and stops the save. IsKit always mirrors whether
        /// the kit grid has entries, and DataAlteracao is set to the server's local time.
        /// </summary>
        private void Master_OnManualSaveEntity(ManualOperationEventArgs args)
        {
            var produto = (ProdutoVO)args.EntityInstance;
            // A product saved from this form is always marked as not created by XML import.
            produto.IsCadastradoImportacaoXml = false;

            bool hasEmbalagemTributavel = cadProdutoEmbalagem.HasEmbalagemTributavel(produto);
            if (!hasEmbalagemTributavel)
            {
                throw new Exception("É necessário selecionar pelo menos uma embalagem tributável.");
            }

            bool hasKit = cadProdutoEmbalagemKit.HasKit();
            if (hasKit)
            {
                produto.IsKit = true;
            }
            else
            {
                produto.IsKit = false;
            }

            produto.DataAlteracao = DateTime.Now;

            // Tells the master that the manual save step succeeded.
            args.IsOperationOk = true;
        }

        /// <summary>
        /// Checks run in this order: NCM, at least one packaging, at least one price table, and
        /// then a default reference when any references exist. Each failed check shows a
        /// notification, sets IsCanceled and returns, so only the first failure is reported.
        /// </summary>
        private void Master_OnValidateFormFields(ValidateFormFieldsEventArgs args)
        {
            var efdNcm = txtNCM.GetEntityOnlyWithKeys<EfdNcmVO>();

            var ncmValidator = new NcmValidator();
            ncmValidator.ValidateNcm(efdNcm.Id);

            // With no father key, the product has not been saved yet, so packagings exist only in
            // the grid's in-memory collection. For a saved product, the check counts packaging
            // rows already persisted for its Id.
            if (StringUtils.IsEmpty(cadProdutoEmbalagem.FatherEntityKeyValuesSerialized))
            {
                if (cadProdutoEmbalagem.EntitySerializedCollection.Count == 0)
                {
                    ControlUtils.ShowNotificationError("Cadastre pelo menos uma embalagem.", tabPanel, pnlEmbalagens.TabIndex);

                    args.IsCanceled = true;

                    return;
                }
            }
            else
            {
                var produtoAtual = new ProdutoVO();
                // Rebuilds the product key from the grid's serialized father key so its Id can be
                // used in the criteria.
                produtoAtual.SetPrimaryKey(cadProdutoEmbalagem.FatherEntityKeyValuesSerialized);

                var produtoEmbalagem = new ProdutoEmbalagemVO();
                // Queries only Id, because only the count matters.
                var qtdEngalegens = args.EntityManager.Count(
                    args.EntityManager.Query(produtoEmbalagem,
                        ExpressionList.New<object>(() => produtoEmbalagem.Id),
                        DetachedCriteria.New(() => produtoEmbalagem.Produto.Id == produtoAtual.Id)));

                if (qtdEngalegens == 0)
                {
                    ControlUtils.ShowNotificationError("Cadastre pelo menos uma embalagem.", tabPanel, pnlEmbalagens.TabIndex);

                    args.IsCanceled = true;

                    return;
                }
            }

            // Counts price tables across the whole table, not per product. An empty table blocks
            // saving any product.
            var tabelasPrecoCount = args.EntityManager.Count(new TabelaPrecoVO());
            if (tabelasPrecoCount == 0)
            {
                ControlUtils.ShowNotificationError("Cadastre pelo menos uma tabela de preço.");
                args.IsCanceled = true;

                return;
            }

            // Items marked as deleted in the grid are excluded. With zero remaining references, no
            // default is required.
            var qtdeReferencias = cadProdutoReferencia.EntitySerializedCollection.Count(x => !x.IsDeleted);
            if (qtdeReferencias > 0)
            {
                var hasReferenciaPadrao = cadProdutoReferencia.HasReferenciaPadrao(false);
                if (!hasReferenciaPadrao.Success)
                {
                    var validationNotification = new ValidationNotification();
                    validationNotification.Message = hasReferenciaPadrao.Message;
                    validationNotification.ShowMassage = true;
                    validationNotification.Bottom = -60;

                    ControlUtils.ShowNotificationError(validationNotification);

                    // Switches to the references tab and passes the panel to the master again, so
                    // the user sees the reference that needs fixing.
                    tabPanel.ActiveTab = pnlReferencias;

                    Master.MainTabPanel = tabPanel;

                    args.IsCanceled = true;

                    return;
                }
            }
        }

        /// <summary>
        /// Gives every child grid the loaded product's key so each one works on this product's
        /// records. It then reads the audit trail to fill creation and change details. The user
        /// shown is the latest editor, or the creator if no edit record exists.
        /// </summary>
        private void Master_OnManualFillForm(ManualOperationEventArgs args)
        {
            ProdutoVO produtoAtual = (ProdutoVO)args.EntityInstance;

            cadProdutoEmbalagem.FatherEntityKeyValuesSerialized = produtoAtual.PrimaryKey;
            cadProdutoEmbalagemPreferencia.FatherEntityKeyValuesSerialized = produtoAtual.PrimaryKey;
            cadProdutoEmbalagemKit.FatherEntityKeyValuesSerialized = produtoAtual.PrimaryKey;
            cadProdutoEmbalagemObservacao.FatherEntityKeyValuesSerialized = produtoAtual.PrimaryKey;
            cadProdutoReferencia.FatherEntityKeyValuesSerialized = produtoAtual.PrimaryKey;
            cadProdutoEmbalagemVencimento.FatherEntityKeyValuesSerialized = produtoAtual.PrimaryKey;

            OperacaoCadastroVO operacaoCadastro = new OperacaoCadastroVO();
            // Finds the insert record for this product under the current menu function. It is
            // limited to one row, with no ordering.
            var operacaoCadastroInclusao = EntityUtils.GetAll(operacaoCadastro, ExpressionList.New<object>(()
                  => operacaoCadastro.Data,
                     () => operacaoCadastro.Usuario.Id,
                     () => operacaoCadastro.Usuario.Nome),
                  DetachedCriteria.New(() => operacaoCadastro.TipoOperacao
                      == OperacaoTipoEnum.Incluir.ToInteger(),
                      () => operacaoCadastro.IdCadastro == produtoAtual.Id,
                      () => operacaoCadastro.Funcao == Master.FatherMenuId),
                         1).FirstOrDefault();

            // The latest edit record: sorted by Data and then Hora, both descending, and limited
            // to one row.
            var operacaoCadastroEditar = EntityUtils.GetAll(operacaoCadastro,
                 ExpressionList.New<object>(()
                 => operacaoCadastro.Data,
                   () => operacaoCadastro.Usuario.Id,
                   () => operacaoCadastro.Usuario.Nome),
                   DetachedCriteria.New(() => operacaoCadastro.TipoOperacao
                       == OperacaoTipoEnum.Editar.ToInteger(),
                       () => operacaoCadastro.IdCadastro == produtoAtual.Id,
                       () => operacaoCadastro.Funcao == Master.FatherMenuId),
                       OrderByDesc.NewArray(() => operacaoCadastro.Data, () => operacaoCadastro.Hora),
                      1).FirstOrDefault();

            if (operacaoCadastroInclusao != null)
            {
                txtDataInclusao.SetTextValue(operacaoCadastroInclusao.Data);
            }

            // When an edit record exists, its date is written into txtDataAlteracao, which is the
            // same control bound to DataAlteracao.
            if (operacaoCadastroEditar != null)
            {
                txtDataAlteracao.SetTextValue(operacaoCadastroEditar.Data);
            }

            // If neither record or user is found, the value passed is null.
            txtUsuarioAlteracao.SetTextValue(operacaoCadastroEditar?.Usuario?.Nome
                ?? operacaoCadastroInclusao?.Usuario?.Nome, false);

            args.IsOperationOk = true;
        }

        /// <summary>
        /// Saves each child grid with the same entity manager as the parent product, then calls
        /// ProdutoBusiness.AtualizarUnidadeTributavelProdutos on that manager once all six grids
        /// are saved.
        /// </summary>
        private void Master_SaveEntityDependences(EntityDependencesEventArgs args)
        {
            ProdutoVO produto = (ProdutoVO)args.FatherEntity;

            cadProdutoEmbalagem.SaveEntity(args.EntityManager, produto, false);
            cadProdutoEmbalagemPreferencia.SaveEntity(args.EntityManager, produto, false);
            cadProdutoEmbalagemKit.SaveEntity(args.EntityManager, produto, false);
            cadProdutoEmbalagemObservacao.SaveEntity(args.EntityManager, produto, false);
            cadProdutoReferencia.SaveEntity(args.EntityManager, produto, false);
            cadProdutoEmbalagemVencimento.SaveEntity(args.EntityManager, produto, false);

            ProdutoBusiness.AtualizarUnidadeTributavelProdutos(args.EntityManager);

            args.IsOperationOk = true;
        }

        /// <summary>
        /// Runs after the save is confirmed. The price-formation tab opens only when the request
        /// has a GridPanel query value, the user's preference allows price formation, and the
        /// product is active.
        /// </summary>
        private void Master_OnConfirmarFinalize(ManualOperationEventArgs args)
        {
            var produto = (ProdutoVO)args.EntityInstance;

            EmpresaVO empresa = PageUtils.GetEmpresaLogada(Page);
            var produtoEmbalagemVO = new ProdutoEmbalagemVO();
            // Loads only the Ids of packagings already saved for this product.
            var produtoEmbalagens = EntityUtils.GetAll(produtoEmbalagemVO, ExpressionList.New<object>(() => produtoEmbalagemVO.Id), 
                DetachedCriteria.New(() => produtoEmbalagemVO.Produto.Id == produto.Id));
            // Stock is recalculated only for this product's saved packagings, with no movement
            // type (only the current stock from the initial stock and the columns) and the current
            // time. Distinct guards against repeated ids.
            EstoqueBusiness.ExecuteProcedureCalcularEstoque(empresa, null, 
                produtoEmbalagens.Select(x => x.Id).Distinct(), new TipoOperacaoEstoqueEnum[0], null, DateTime.Now);

            if (!StringUtils.IsEmpty(Request.QueryString["GridPanel"]))
            {
                UsuarioVO usuarioLogado = PageUtils.GetUsuarioLogado(Page);
                // If the user's preference does not allow price formation, the method ends here
                // without opening a tab.
                if (!PreferenciaUsuarioEstoqueBusiness.IsFormarPreco(PageUtils.GetEmpresaLogada(Page), usuarioLogado))
                {
                    return;
                }

                if (produto.Ativo)
                {
                    // The product Id is encrypted before it goes into the query string.
                    // IsCadastroProduto=1 is passed alongside it.
                    var parametros = QueryStringArray.New(
                        QueryString.New("Produto", EncryptUtils.Encrypt(produto.Id.FormatInteger())),
                        QueryString.New("IsCadastroProduto", "1"));

                    // The tab id includes the product's primary key, giving each product its own
                    // price-formation tab. The title shows the Id formatted with no decimals, for
                    // example "Formar Preço - 42".
                    ControlUtils.ShowTabCadOperacao("parent." + Master.TabPanelId, "formarpreco" + produto.PrimaryKey,
                        $"Formar Preço - {produto.Id:0}", Page,
                        parametros.Url("~/Cadastros/Produto/FrmCad_FormacaoPrecoOperacao.aspx"));
                }
            }
        }

        #endregion

        /// <summary>
        /// Hides the base Master property with the concrete master type, so the events and
        /// properties used above are available. The explicit cast throws InvalidCastException if
        /// the page runs under a different master.
        /// </summary>
        public new PelnoDex.Web.Gui.Master.Pages.WMCadastroOperacao Master
        {
            get
            {
                return (PelnoDex.Web.Gui.Master.Pages.WMCadastroOperacao)base.Master;
            }
        }
    }
}
