/*
 * Lists NF-e documents issued to the logged-in company, fetches newly available ones from the tax
 * authority service, and lets the user import or register a recipient event on a selected one.
 * Page_Load reads the tab id and calls ConfigureControls, which builds the grid's action menu and
 * subscribes the grid's column and filter callbacks. "Buscar Todas NFe's" runs
 * BuscarNotasFiscaisFornecedor: it checks the company's address and certificate, queries the
 * distribution service from the stored last NSU, and saves or updates one consultation record per
 * document returned, then reloads the grid. The import and event actions both work on the key of
 * the selected grid row.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.NFe.Client;
using Veltatec.NFe.Client.Helpers;
using Veltatec.NFe.Client.Results;
using Veltatec.NFe.Client.Servicos;
using Veltatec.NFe.Model.Enums;
using Veltatec.NFe.Util.Utils;
using PelnoDex.Business.Cadastros.Pessoa;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Core;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Util;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Security.Cryptography.X509Certificates;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor
{
    public class FrmNotaFiscalFornecedorConsultarDestinatario : WPGenerica
    {
        /// <summary>
        /// Created in ConfigureControls on every request rather than declared in markup, so its
        /// DirectEvent handler is attached again on each postback and can fire.
        /// </summary>
        private PelnoDex.Web.UI.Entity.Controls.PMenuItem menuBuscarTodasNotas;

        private PelnoDex.Web.UI.Entity.Controls.PMenuItem menuImportarNota;

        private PelnoDex.Web.UI.Entity.Controls.PMenuItem menuManifestarEvento;

        protected Ext.Net.Viewport viewPort;

        protected PelnoDex.Web.UI.Entity.Controls.PPanel panelRealizarRetorno;

        protected Ext.Net.Toolbar toolbarRetorno;

        protected PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;

        /// <summary>
        /// Populated in markup or by the grid as needed; the last NSU used by the search comes from
        /// the business layer, not from this field.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PHidden hiddenUltimoNSU;

        protected Ext.Net.Panel panelGridDetalhes;

        /// <summary>
        /// Shared grid whose selected row supplies the NF-e key for the import and manifestation
        /// actions, and whose PrepareGrid and PrepareGridFilters events are handled below.
        /// </summary>
        protected UcConsulta gridNotasDestinatario;

        protected PelnoDex.Web.UI.Entity.Controls.PWindow windowManifestarEvento;

        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;

        protected PelnoDex.Web.UI.Entity.Controls.PComboBox cmbTipoEvento;

        protected PelnoDex.Web.UI.Entity.Controls.PFormButton btnManifestarEvento;

        /// <summary>
        /// Forwards to the master page's button list through the typed Master property at the end
        /// of the class.
        /// </summary>
        public List<PelnoDex.Web.UI.Entity.Controls.PButton> Buttons
        {
            get { return Master.Buttons; }
        }

        /// <summary>
        /// Taken from the query string on each load and used as the parent tab when opening the
        /// import tab; it stays null if the request has no "TabId".
        /// </summary>
        private String TabId;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Set after base.OnInit so the grid is already initialised when the flag is changed,
            // and before any load-time configuration reads it.
            gridNotasDestinatario.HasPageId = false;
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Any failure while reading the query string or building the controls is shown as an
            // application error with only the exception message, so the page still renders.
            try
            {
                if (Request.QueryString != null)
                {
                    TabId = Request.QueryString["TabId"];
                }

                ConfigureControls();
            }
            catch (Exception exception)
            {
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowApplicationError(exception.Message);
            }
        }

        /// <summary>
        /// Builds all three action menu items and wires the grid and button events on every
        /// request, because dynamically added items and their handlers must exist on postbacks too.
        /// Only the one-time UI setup below is guarded by IsPostBack.
        /// </summary>
        private void ConfigureControls()
        {
            menuBuscarTodasNotas = new PelnoDex.Web.UI.Entity.Controls.PMenuItem();
            menuBuscarTodasNotas.ID = "btnBuscarTodasNotas";
            menuBuscarTodasNotas.Text = "Buscar Todas NFe's";
            menuBuscarTodasNotas.IconCls = "css-class-icon-print-relatorio";
            menuBuscarTodasNotas.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(menuBuscarTodasNotas_Click);
            gridNotasDestinatario.AddMenuItemAcoes(menuBuscarTodasNotas);

            menuImportarNota = new PelnoDex.Web.UI.Entity.Controls.PMenuItem();
            menuImportarNota.ID = "btnImportarNota";
            menuImportarNota.Text = "Importar";
            menuImportarNota.IconCls = "css-class-icon-print-relatorio";
            menuImportarNota.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(menuImportarNota_Click);
            gridNotasDestinatario.AddMenuItemAcoes(menuImportarNota);

            menuManifestarEvento = new PelnoDex.Web.UI.Entity.Controls.PMenuItem();
            menuManifestarEvento.ID = "menuManifestarEvento";
            menuManifestarEvento.Text = "Manifestar Evento";
            menuManifestarEvento.IconCls = "css-class-icon-Encaminhar";
            menuManifestarEvento.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(menuManifestarEvento_Click);
            gridNotasDestinatario.AddMenuItemAcoes(menuManifestarEvento);

            // The handler names refer to a return-file grid, but they configure the NF-e
            // consultation grid; the grid raises these events when it builds its columns and its
            // filter panel.
            gridNotasDestinatario.PrepareGrid += gridRetornoArquivo_PrepareGrid;
            gridNotasDestinatario.PrepareGridFilters += gridRetornoArquivo_PrepareGridFilters;

            btnManifestarEvento.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(btnManifestarEvento_Click);

            if (!IsPostBack)
            {
                // Appended only on the first load, so repeated postbacks do not stack the
                // close-parent script on the Back button.
                btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");

                 // Filled only on the first request so the user's choice is kept across postbacks;
                 // Ciencia is preselected and its select event fired so dependent client logic
                 // sees the default.
                 cmbTipoEvento.FillFromEnum<TipoEventoManifestacaoDestinatario>();
                cmbTipoEvento.SetValueAndFireSelect(TipoEventoManifestacaoDestinatario.Ciencia);
            }
        }

        /// <summary>
        /// Only opens the event window; the actual request is sent by btnManifestarEvento_Click
        /// once the user confirms an event type.
        /// </summary>
        private void menuManifestarEvento_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                windowManifestarEvento.Show();
            }
            catch (Exception exception)
            {
                ControlUtils.ShowNotificationError(exception);
            }
        }

        /// <summary>
        /// Sends the chosen recipient event for the selected NF-e and reports the service's
        /// message. On any error the window stays open, because Hide runs only after a successful
        /// call.
        /// </summary>
        private void btnManifestarEvento_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                // The selected row id is reduced with OnlyNumericChars; if nothing is selected or
                // no digits remain, the empty check below stops the request.
                String chave = gridNotasDestinatario.GetSelectedId.OnlyNumericChars();

                if (chave.IsEmpty())
                {
                    throw new Exception("É necessário selecionar uma NFe para Manifestar um Evento.");
                }

                EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);

                UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);

                // Passes the logged company and user, the key, the combo's event type and the
                // application root path; the business call's result message is shown to the user
                // unchanged.
                NFeRecepcaoEventoManifestacaoDestinatarioResult manifestacao = NotaFiscalFornecedorBusiness.ManifestacaoDestinatario(empresa, usuario, chave, cmbTipoEvento.GetValue<TipoEventoManifestacaoDestinatario>(), Server.MapPath("~"), null);

                ControlUtils.ShowMessageBox(manifestacao.Mensagem);

                windowManifestarEvento.Hide();
            }
            catch (Exception exception)
            {
                ControlUtils.ShowNotificationError(exception);
            }
        }

        /// <summary>
        /// Opens the SEFAZ import page in a new tab for the selected NF-e. Unlike the manifestation
        /// action, this checks the selected index rather than whether the key is empty.
        /// </summary>
        private void menuImportarNota_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                if (gridNotasDestinatario.GetSelectedIndex < 0)
                {
                    throw new Exception("Selecione uma linha do grid.");
                }

                String chave = gridNotasDestinatario.GetSelectedId.OnlyNumericChars();

                // The new tab is addressed relative to the parent frame, for example a TabId of
                // "tab12" gives "parent.tab12"; if TabId is null this yields just "parent.".
                String tabId = String.Concat("parent.", TabId);

                // Looked up by application-relative path in the page repository, and its Url is
                // used as the address of the new tab.
                PageVO page = Repository.Paginas["~/Operacoes/NotaFiscal/Fornecedor/FrmNotaFiscalFornecedorImportarSefaz.aspx"];

                QueryStringArray queryStringArray = QueryStringArray.New
                (
                    QueryString.New("TabId", tabId),
                    QueryString.New("Chave", chave.Encrypt())
                );

                ControlUtils.AddTab(Page, tabId, null, "Importar Sefaz", page.Url, queryStringArray);
            }
            catch (Exception exception)
            {
                ControlUtils.ShowMessageBox(exception.Message);
            }
        }

        private void menuBuscarTodasNotas_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                BuscarNotasFiscaisFornecedor();
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }

        /// <summary>
        /// Each check below throws with a user-facing message, which menuBuscarTodasNotas_Click
        /// shows as an application error; nothing is fetched until the address, municipality and
        /// certificate are all present.
        /// </summary>
        private void BuscarNotasFiscaisFornecedor()
        {
            try
            {
                EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);

                // Reloads the company with only its id, the legal person's id and the CPF/CNPJ, so
                // the navigations used below (address lookup and the CNPJ sent to the service) are
                // populated.
                empresa = empresa.FillEntity<EmpresaVO>
                (
                    ExpressionList.New<EmpresaVO>
                    (
                        () => empresa.Id, () => empresa.PessoaJuridica.Pessoa.Id, () => empresa.PessoaJuridica.Pessoa.CpfCnpj
                    )
                );

                PessoaEnderecoVO enderecoPadrao = PessoaBusiness.GetEnderecoPadrao(empresa.PessoaJuridica.Pessoa);

                if (enderecoPadrao == null)
                {
                    throw new Exception("Cadastre um endereço padrão para a empresa.");
                }

                if (enderecoPadrao.Municipio == null)
                {
                    throw new Exception("Cadastre um endereço com município para a empresa.");
                }

                // The serial number comes from the company's EFD preferences, and it is included
                // in the error message so the user can tell which certificate could not be found.
                String serialNumber = PreferenciaEmpresaEFDBusiness.GetCertificadoDigitalSerialNFe(empresa);
                X509Certificate2 certificate = SignUtils.FindCertificateBySerialNumber(serialNumber, false, true);
                if (certificate == null)
                    throw new Exception("Certificado '" + serialNumber + "' inválido.");

                // The release package, the UF of the default address's municipality, the root
                // folder for logs and the log flag together select and configure the service
                // implementation created by the factory.
                Int32 pacoteLiberacaoNFe = PreferenciaEmpresaEFDBusiness.GetPacoteLiberacaoNFe(empresa, false);
                String ufDestino = enderecoPadrao.Municipio.UF.Sigla;
                Boolean gerarLog = PreferenciaEmpresaEFDBusiness.IsGerarArquivoLogServicoNFe(empresa);
                String logFolder = Server.MapPath("~");

                ISefazServico sefaz = SefazServicoFactory.CreateService(pacoteLiberacaoNFe, ufDestino, logFolder, gerarLog);

                String cnpjCpf = empresa.PessoaJuridica.Pessoa.CpfCnpj;
                // The stored last NSU is passed to the helper as the starting point, so only
                // documents after it are requested.
                String ultimoNSU = NotaFiscalFornecedorConsultaDestinatarioBusiness.GetUltimoNSU(empresa);
                // The delegate is invoked for located documents, and each call runs in its own
                // entity manager and transaction. A failure rolls back only that document's write
                // and is rethrown, while documents committed earlier stay saved.
                NFeDistDFeInteresseResult result = NFeDistribuicaoDFeHelper.EfetuarNFeDistDFeInteresse(sefaz, ultimoNSU, cnpjCpf, certificate, delegate (NFeDistDFeInteresseLoteResult onDocumentosLocalizados)
                {
                    using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                    {
                        try
                        {
                            entityManager.BeginTransaction();

                            String chave = onDocumentosLocalizados.chNFe;

                            NotaFiscalFornecedorConsultaDestinatarioVO notaConsulta = new NotaFiscalFornecedorConsultaDestinatarioVO();
                            // Looks up any consultation record already saved for this key, loading
                            // only Numero; null means the document is new to this company.
                            notaConsulta = EntityUtils.GetEntityByCriteria<NotaFiscalFornecedorConsultaDestinatarioVO>(entityManager, notaConsulta, ExpressionList.New<NotaFiscalFornecedorConsultaDestinatarioVO>(() => notaConsulta.Numero), DetachedCriteria.New<NotaFiscalFornecedorConsultaDestinatarioVO>(() => notaConsulta.Chave == chave));

                            NotaFiscalFornecedorVO notaFiscalFornecedor = new NotaFiscalFornecedorVO();
                            // A supplier invoice with the same key means the NF-e was already
                            // imported, which sets the IsImportada flag below.
                            notaFiscalFornecedor = EntityUtils.GetEntityByCriteria<NotaFiscalFornecedorVO>(entityManager, notaFiscalFornecedor, ExpressionList.New<NotaFiscalFornecedorVO>(() => notaFiscalFornecedor.Numero), DetachedCriteria.New<NotaFiscalFornecedorVO>(() => notaFiscalFornecedor.Chave == chave));

                            if (notaConsulta == null)
                            {
                                // New records take UF, CNPJ, series and number from the key
                                // itself, and the issuer name, dates, total and NSU from the
                                // returned document; the company captured from the outer method is
                                // attached.
                                notaConsulta = new NotaFiscalFornecedorConsultaDestinatarioVO();
                                notaConsulta.Chave = chave;
                                notaConsulta.UF = NFeUtils.GetUfFromChave(chave);
                                notaConsulta.Cnpj = NFeUtils.GetCnpjFromChave(chave);
                                notaConsulta.Serie = NFeUtils.GetSerieFromChave(chave);
                                notaConsulta.Numero = NFeUtils.GetNumeroFromChave(chave);
                                notaConsulta.EmitenteNomeRazao = onDocumentosLocalizados.xNome;
                                notaConsulta.DataEmissao = onDocumentosLocalizados.dhEmi.Value;
                                notaConsulta.DataRecebimento = onDocumentosLocalizados.dhRecbto.Value;
                                notaConsulta.TotalNotaValor = onDocumentosLocalizados.vNF;
                                notaConsulta.NSU = onDocumentosLocalizados.NSU;
                                notaConsulta.Empresa = empresa;

                                if (notaFiscalFornecedor != null)
                                {
                                    notaConsulta.IsImportada = true;
                                }

                                entityManager.Save(notaConsulta);
                            }
                            else
                            {
                                // For an existing record only IsImportada is written back, so the
                                // other stored fields are never overwritten. The flag can be set
                                // to true here but is never cleared.
                                if (notaFiscalFornecedor != null)
                                {
                                    notaConsulta.IsImportada = true;
                                }
                                entityManager.Save(notaConsulta, () => notaConsulta.IsImportada);
                            }

                            entityManager.CommitTransaction();
                        }
                        catch
                        {
                            // Undoes this document's partial write before rethrowing, so a failed
                            // save never leaves a half-written record.
                            entityManager.RollbackTransaction();
                            throw;
                        }
                    }
                });

                // Only status 138 is treated as success; any other status is shown with its reason
                // text and the grid is not reloaded.
                if (result.cStat != 138)
                {
                    ControlUtils.ShowMessageBox(String.Format("{0} - {1}", result.cStat, result.xMotivo));
                    return;
                }

                gridNotasDestinatario.ReloadGrid();

                // result.Count is the number reported by the helper for this search, not the
                // number of rows now in the grid.
                ControlUtils.ShowMessageBox(String.Format("Foram encontrada(s) {0} NF-e(s).", result.Count));
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// Declares the filter fields over the consultation view: company, key, number, series,
        /// issuer CNPJ, issuer name, and an emission date range using Between. Per-company user
        /// restriction is applied after the filters are declared.
        /// </summary>
        private void gridRetornoArquivo_PrepareGridFilters()
        {
            NotaFiscalFornecedorConsultaDestinatarioVW entityInstance = new NotaFiscalFornecedorConsultaDestinatarioVW();

            gridNotasDestinatario.GridPanel.InitFilters((IEntity) entityInstance);
            // The company filter is declared with extra options that the other text filters do not
            // use, and it is labelled "Empresa".
            gridNotasDestinatario.GridPanel.AddFilter(() => entityInstance.Empresa, "Empresa", true, null, "Empresa", false, null, true);
            gridNotasDestinatario.GridPanel.AddFilter(() => entityInstance.Chave, "Chave", true);
            gridNotasDestinatario.GridPanel.AddFilter(() => entityInstance.Numero, "Número", true);
            gridNotasDestinatario.GridPanel.AddFilter(() => entityInstance.Serie, "Série", true);
            gridNotasDestinatario.GridPanel.AddFilter(() => entityInstance.Cnpj, "CNPJ Emitente", true);
            gridNotasDestinatario.GridPanel.AddFilter(() => entityInstance.EmitenteNomeRazao, "Emitente", true);
            gridNotasDestinatario.GridPanel.AddFilter(() => entityInstance.DataEmissao, OperatorEnum.Between, "Emissão", false, null, "Emissao");

            EmpresaUtils.ControleGridUsuarioPorEmpresa(gridNotasDestinatario.GridPanel);
        }

        /// <summary>
        /// Sorts by emission date descending so the newest notes come first, and defines the
        /// visible columns. The instance and its type are assigned last, after all columns
        /// reference it.
        /// </summary>
        private void gridRetornoArquivo_PrepareGrid(ConsultaEventArgs args)
        {
            NotaFiscalFornecedorConsultaDestinatarioVW entityInstance = new NotaFiscalFornecedorConsultaDestinatarioVW();
            args.GridPanel.SearchConfig.Title = "Notas Fiscais";
            args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(() => entityInstance.DataEmissao);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Empresa.Id, new ColumnMetaData { Alignment = Ext.Net.Alignment.Left, Header = "Empresa", Width = 80, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Cnpj, new ColumnMetaData { Lazy = true, Header = "CNPJ", Width = 100 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Serie, new ColumnMetaData { Lazy = true, Header = "Serie", Width = 100 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Numero, new ColumnMetaData { Lazy = true, Header = "Número", Width = 100 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Chave, new ColumnMetaData { Lazy = true, Header = "Chave", Width = 100 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.EmitenteNomeRazao, new ColumnMetaData { Header = "Nome", Width = 100 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataEmissao, new ColumnMetaData { Header = "Emissão", Width = 100, Renderer = new DateRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataRecebimento, new ColumnMetaData { Header = "Recebimento", Width = 100, Renderer = new DateRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.TotalNotaValor, new ColumnMetaData { Header = "Valor", Width = 100, Renderer = new DoubleRenderer() });
            // The value is cast to Boolean: true shows the green icon and false renders nothing;
            // "Lançada?" below follows the same rule with a check icon.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.IsImportada, new ColumnMetaData { Header = "Importada?", Width = 100, Renderer = new ConditionalRenderer(new ImageRenderer { ImageClass = "css-class-icon-GreenCircle", Renderer = new EmptyRenderer() }, new EmptyRenderer(), delegate (Object obj) { return (Boolean)obj; }) });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.IsLancada, new ColumnMetaData { Header = "Lançada?", Width = 100, Renderer = new ConditionalRenderer(new ImageRenderer { ImageClass = "css-class-icon-GreenCheck", Renderer = new EmptyRenderer() }, new EmptyRenderer(), delegate (Object obj) { return (Boolean)obj; }) });

            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
        }

        /// <summary>
        /// Hides the base Master with a typed view; the cast throws InvalidCastException if the
        /// page runs under a master that is not a WMGenericBase.
        /// </summary>
        public new WMGenericBase Master
        {
            get { return (WMGenericBase)base.Master; }
        }
    }
}
