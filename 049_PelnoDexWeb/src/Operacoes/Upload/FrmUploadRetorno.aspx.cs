/*
 * Lists the files attached to one operation in a grid and lets the user view, download, edit,
 * delete or flag them as the default image. Page_Load decrypts the operation key from the query
 * string and loads that operation. The grid's pre-filters then use its Id and company Id, so only
 * that operation's file links are listed. OnInit builds each action twice, once in the grid's
 * actions menu and once in a row context menu, and both copies share the same server handlers.
 * Yes/no prompts call back DirectMethods with the answer. Edit passes the chosen row's key between
 * two such calls through a hidden field.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Ext.Net;
using PelnoDex.Business.Extensions;
using PelnoDex.Domain.Entities.Upload;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Util.Upload;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Panel = PelnoDex.Web.UI.Entity.Controls.PPanel;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using Veltatec.Data.Utils;

namespace PelnoDex.Web.Operacoes.Upload
{
    public partial class FrmUploadRetorno : WPGenerica
    {
        /// <summary>
        /// Decrypted key of the operation whose files are shown, read from the "cOperacao" query
        /// parameter; Page_Load passes it to GetEntityByKeys.
        /// </summary>
        private string cOperacao;
        /// <summary>
        /// Operation loaded on every request in Page_Load; GridUpload_PrepareGridFilters reads its
        /// Id and Empresa.Id.
        /// </summary>
        private OperacaoVO OperacaoVO;
        /// <summary>
        /// Decrypted "tabId" query value; when set, new tabs are opened in the parent window's tab
        /// panel instead of the grid's own.
        /// </summary>
        private string TabId;
        /// <summary>
        /// Row context menu created by ConfigureGridContextMenu; OnInit fills it with the context
        /// copies of the actions.
        /// </summary>
        private Ext.Net.Menu contextMenu;

        /// <summary>
        /// Menus are built during init, so their IDs and DirectEvent handlers exist again on every
        /// request before Ext.Net dispatches the clicked item's event.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Must run before any contextMenu.Items.Add below, because that call is what creates
            // contextMenu.
            ConfigureGridContextMenu();


            // IsBlockScreen is set on the view action, whose handler opens the image window, and
            // on the delete action.
            PMenuItem menuItemActionVisualizar = new PMenuItem()
            {
                ID = "menuVisualizar",
                Text = "Visualizar",
                IconCls = "css-class-icon-Visualizar",
                IsBlockScreen = true
            };

            menuItemActionVisualizar.DirectEvents.Click.Event += MenuVisualizarClick_Event;

            // The actions-menu copy and the context-menu copy below get distinct IDs, so both can
            // be registered on the same page.
            GridUpload.AddMenuItemAcoes(menuItemActionVisualizar);


            PMenuItem contextMenuItemActionVisualizar = new PMenuItem()
            {
                ID = "contextMenuVisualizar",
                Text = "Visualizar",
                IconCls = "css-class-icon-Visualizar",
                IsBlockScreen = true
            };
            contextMenuItemActionVisualizar.DirectEvents.Click.Event += MenuVisualizarClick_Event;
            contextMenu.Items.Add(contextMenuItemActionVisualizar);

            PMenuItem menuItemAction = new PMenuItem()
            {
                ID = "menuDownload",
                Text = "Download",
                IconCls = "css-class-icon-Download"
            };
            menuItemAction.DirectEvents.Click.Event += MenuDownloadClick_Event;
            // IsUpload makes the DirectEvent post through a form submit, so the file that
            // StreamFileToBrowser writes reaches the browser as a download and not as an AJAX
            // reply.
            menuItemAction.DirectEvents.Click.IsUpload = true;
            GridUpload.AddMenuItemAcoes(menuItemAction);


            PMenuItem contextMenuItemAction = new PMenuItem()
            {
                ID = "contextMenuDownload",
                Text = "Download",
                IconCls = "css-class-icon-Download"
            };
            contextMenuItemAction.DirectEvents.Click.Event += MenuDownloadClick_Event;
            contextMenuItemAction.DirectEvents.Click.IsUpload = true;
            contextMenu.Items.Add(contextMenuItemAction);

            // ConfirmYesNoConfigure returns client script. The menu item runs it as a client
            // listener, and the chosen button comes back to MenuAlterarClick_Event as the bool,
            // which is false for "No".
            string confirmMenuAlterar = MessageUtils.ConfirmYesNoConfigure("Confirmação",
                    "Deseja realmente alterar o item?",
                    new Action<bool>(MenuAlterarClick_Event),
                    icon: MessageBox.Icon.QUESTION);

            PMenuItem menuItemAlterar = new PMenuItem()
            {
                ID = "menuAlterar",
                Text = "Alterar",
                IconCls = "css-class-btnEditar"
            };
            menuItemAlterar.Listeners.Click.Handler = confirmMenuAlterar;
            GridUpload.AddMenuItemAcoes(menuItemAlterar);

            var contextMenuItemAlterar = new PMenuItem()
            {
                ID = "contextMenuAlterar",
                Text = "Alterar",
                IconCls = "css-class-btnEditar"
            };
            contextMenuItemAlterar.Listeners.Click.Handler = confirmMenuAlterar;
            contextMenu.Items.Add(contextMenuItemAlterar);

            // This action has only an actions-menu entry and no context-menu copy.
            string confirmMenuCorrigirChecksum = MessageUtils.ConfirmYesNoConfigure("Atenção",
                    "Deseja ir para página de correção de Checksum?",
                    new Action<bool>(CorrigirChecksumClick),
                    icon: MessageBox.Icon.QUESTION);

            PMenuItem menuItemCorrigirChecksum = new PMenuItem()
            {
                ID = "menuCorrigirChecksum",
                Text = "Corrigir Chechsums",
                IconCls = "css-class-btnEditar"
            };
            menuItemCorrigirChecksum.Listeners.Click.Handler = confirmMenuCorrigirChecksum;
            GridUpload.AddMenuItemAcoes(menuItemCorrigirChecksum);

            // Delete uses the same pattern: a client-side yes/no prompt, then the
            // MenuExcluirClick_Event DirectMethod with the answer.
            string confirmMenuExcluir = MessageUtils.ConfirmYesNoConfigure("Confirmação",
                    "Deseja realmente cancelar o item?",
                    new Action<bool>(MenuExcluirClick_Event),
                    icon: MessageBox.Icon.QUESTION);

            PMenuItem menuItemExcluir = new PMenuItem()
            {
                ID = "menuExcluir",
                Text = "Excluir",
                IconCls = "css-class-btnCancelar",
                IsBlockScreen = true
            };
            menuItemExcluir.Listeners.Click.Handler = confirmMenuExcluir;
            GridUpload.AddMenuItemAcoes(menuItemExcluir);

            var contextMenuItemExcluir = new PMenuItem()
            {
                ID = "contextMenuExcluir",
                Text = "Excluir",
                IconCls = "css-class-btnCancelar",
                IsBlockScreen = true
            };
            contextMenuItemExcluir.Listeners.Click.Handler = confirmMenuExcluir;
            contextMenu.Items.Add(contextMenuItemExcluir);


            // Flags the selected image as the operation's default through a plain DirectEvent with
            // no confirmation.
            PMenuItem contextMenuItemActionDefinirPadrao = new PMenuItem()
            {
                ID = "menuDefinirPadrao",
                Text = "Definir como padrão",
                IconCls = "css-class-icon-Flag"
            };
            contextMenuItemActionDefinirPadrao.DirectEvents.Click.Event += MenuDefinirPadrao_Event;
            GridUpload.AddMenuItemAcoes(contextMenuItemActionDefinirPadrao);


            PMenuItem contextMenuItemActionDefinirPadrao2 = new PMenuItem()
            {
                ID = "contextMenuDefinirPadrao",
                Text = "Definir como padrão",
                IconCls = "css-class-icon-Flag"
            };
            contextMenuItemActionDefinirPadrao2.DirectEvents.Click.Event += MenuDefinirPadrao_Event;
            contextMenu.Items.Add(contextMenuItemActionDefinirPadrao2);
        }

        /// <summary>
        /// DirectMethod reached from the checksum confirmation prompt; it returns at once when the
        /// user answered "No".
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Upload", ShowMask = true)]
        public void CorrigirChecksumClick(bool result)
        {
            try
            {
                if (!result)
                    return;

                string pai;

                // The "parent." prefix targets a tab panel in the parent window. Without a TabId,
                // the grid's own TabPanel client id is used.
                if (!StringUtils.IsEmpty(TabId))
                {
                    pai = "parent." + TabId;
                }
                else
                {
                    pai = GridUpload.TabPanel.ClientID;
                }

                string url = string.Format("~/Operacoes/Upload/FrmCorrigirChecksum.aspx");
                
                ControlUtils.ShowTabCadOperacao(pai, null, "Corrigir Checksum", this.Page, url);

            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Upload", ShowMask = true)]
        public void MenuAlterarClick_Event(bool result)
        {
            try
            {

                if (!result)
                    return;

                RowSelectionModel selectionModel = GridUpload.GridPanel.SelectionModel.Primary as RowSelectionModel;

                if (selectionModel.SelectedRows.Count < 1)
                    throw new Exception("É necessário selecionar uma linha do grid!");

                if (selectionModel.SelectedRows.Count > 1)
                    throw new Exception("Selecione apenas uma linha do grid.");

                // The hidden field is cleared first. If the lookup below throws, AlterarClick then
                // sees an empty key and does nothing.
                hiddenArquivoOperacaoPrimaryKey.SetValueCall("");

                // A transaction is opened here, and the catch rolls it back on failure.
                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        em.BeginTransaction();

                        ArquivoOperacaoVO arquivoOperacaoVO = new ArquivoOperacaoVO();
                        // Reads the selected grid row with only the file, operation and company
                        // ids; the two checks above guarantee exactly one row is selected.
                        ArquivoOperacaoVO arquivoOperacao = GridUpload.GetSelectedEntity<ArquivoOperacaoVO>(ExpressionList.New(() => arquivoOperacaoVO.Arquivo.Id,
                                                                                                                               () => arquivoOperacaoVO.Operacao.Id,
                                                                                                                               () => arquivoOperacaoVO.Operacao.Empresa.Id));
                        // The key is kept client-side because AlterarClick runs in a later,
                        // separate request where this page's fields start empty.
                        hiddenArquivoOperacaoPrimaryKey.SetValueCall(arquivoOperacao.PrimaryKey);

                        // Fetches every link row whose file, operation and company ids match the
                        // selected one. Its length decides whether the extra warning is shown.
                        IList<IManagedEntity> count = em.GetAll(arquivoOperacaoVO,
                                                                ExpressionList.New(() => arquivoOperacaoVO.Operacao.Id),
                                                                DetachedCriteria.New(() => arquivoOperacaoVO.Arquivo.Id == arquivoOperacao.Arquivo.Id,
                                                                                     () => arquivoOperacaoVO.Operacao.Id == arquivoOperacao.Operacao.Id,
                                                                                     () => arquivoOperacaoVO.Operacao.Empresa.Id == arquivoOperacao.Operacao.Empresa.Id));

                        // With more than one match, a second yes/no prompt calls AlterarClick with
                        // the answer. Otherwise the client calls AlterarClick(true) directly,
                        // skipping that prompt.
                        if (count.Count > 1)
                        {
                            MessageUtils.ConfirmYesNo("Atenção", "Esse arquivo está vinculado com mais de uma operação, se alterada todas as outras operações também serão mudadas. Deseja continuar?", new Action<bool>(AlterarClick), MessageBox.Icon.QUESTION);
                        }
                        else
                        {
                            ControlUtils.Call("PelnoDex.Web.Operacoes.Upload.AlterarClick(true);");
                        }
                    }
                    catch
                    {
                        em.RollbackTransaction();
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
        /// Second step of the edit: it rebuilds the entity from the key stored by
        /// MenuAlterarClick_Event and opens the upload form in a new tab.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Upload", ShowMask = true)]
        public void AlterarClick(bool result)
        {
            try
            {
                if (!result)
                    return;

                // StatelessValue is the value the client sent with this request, so the key set by
                // the previous call is available here.
                if (!StringUtils.IsEmpty(hiddenArquivoOperacaoPrimaryKey.StatelessValue.ToString()))
                {
                    ArquivoOperacaoVO arquivoOperacaoVO = new ArquivoOperacaoVO();
                    // Only the stored key string is applied; the operation and file keys used for
                    // the URL are read from the entity after this call.
                    arquivoOperacaoVO.SetPrimaryKey(hiddenArquivoOperacaoPrimaryKey.StatelessValue.ToString());

                    string pai;

                    if (!StringUtils.IsEmpty(TabId))
                    {
                        pai = "parent." + TabId;
                    }
                    else
                    {
                        pai = GridUpload.TabPanel.ClientID;
                    }

                    // Both keys are encrypted before going into the query string of the upload
                    // page.
                    string url = string.Format("~/Operacoes/Upload/FrmUpload.aspx?cOperacao={0}&cArquivo={1}", EncryptUtils.Encrypt(arquivoOperacaoVO.Operacao.PrimaryKey), EncryptUtils.Encrypt(arquivoOperacaoVO.Arquivo.PrimaryKey));

                    ControlUtils.ShowTabCadOperacao(pai, null, "Anexar Docs e Imagens", this.Page, url);
                }

            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Deletes every selected link row, not just one, and removes a file record once nothing
        /// links to it any more.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Upload", ShowMask = true)]
        public void MenuExcluirClick_Event(bool result)
        {
            try
            {
                if (!result)
                    return;

                RowSelectionModel selectionModel = GridUpload.GridPanel.SelectionModel.Primary as RowSelectionModel;

                if (selectionModel.SelectedRows.Count < 1)
                    throw new Exception("É necessário selecionar uma linha do grid!");

                // All selected rows share one transaction, committed after the loop. Any failure
                // rolls back every deletion made so far.
                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        em.BeginTransaction();

                        // RecordID is the grid record's key string; NewFromKeys turns it into the
                        // lookup criteria.
                        foreach (SelectedRow row in selectionModel.SelectedRows)
                        {
                            string ID = row.RecordID;

                            ArquivoOperacaoVO arquivoOperacaoVO = new ArquivoOperacaoVO();

                            ArquivoOperacaoVO arquivoOperacao = 
                                EntityUtils.GetEntityByCriteria<ArquivoOperacaoVO>(em,
                                                                                   arquivoOperacaoVO,
                                                                                   ExpressionList.New(() => arquivoOperacaoVO.Arquivo.Arquivo, 
                                                                                                      () => arquivoOperacaoVO.Arquivo.NomeArquivo, 
                                                                                                      () => arquivoOperacaoVO.Arquivo.Miniatura, 
                                                                                                      () => arquivoOperacaoVO.Arquivo.Comentario),
                                                                                                      DetachedCriteria.NewFromKeys(arquivoOperacaoVO, ID));

                            // A row whose key no longer matches anything is skipped without error.
                            if (arquivoOperacao != null)
                            {
                                ArquivoUploadVO arquivo = arquivoOperacao.Arquivo;

                                // The file reference is captured before the link is deleted. The
                                // link must go first so that the count in CheckDelete leaves it
                                // out.
                                em.Delete(arquivoOperacao);

                                CheckDelete(em, arquivo);
                            }
                            
                        }

                        // Reload and the success message run only after the commit; a failure
                        // skips both and shows the error.
                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                };

                GridUpload.GridPanel.Reload();

                ControlUtils.ShowMessageBox("Item excluido com sucesso.");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Makes the selected image the single default of its operation: it clears the flag on the
        /// operation's current defaults, then sets it on the selected row.
        /// </summary>
        void MenuDefinirPadrao_Event(object sender, DirectEventArgs e)
        {
            try
            {

                if (GridUpload.GetSelectedId == null)
                {
                    ControlUtils.ShowMessageBox("Nenhuma Linha Selecionada!");
                }

                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        em.BeginTransaction();

                        ArquivoOperacaoVO arquivoOperacao = new ArquivoOperacaoVO();
                        // Loads the selected row with ids and IsImage only; IsImage is checked
                        // next to reject non-image files.
                        arquivoOperacao = GridUpload.GetSelectedEntity<ArquivoOperacaoVO>(ExpressionList.New(() => arquivoOperacao.Arquivo.Id,
                                                                                                             () => arquivoOperacao.Operacao.Id,
                                                                                                             () => arquivoOperacao.Operacao.Empresa.Id,
                                                                                                             () => arquivoOperacao.Arquivo.IsImage));

                        if (!arquivoOperacao.Arquivo.IsImage)
                        {
                            throw new Exception("Arquivo selecionado não é uma imagem.");
                        }

                        ArquivoOperacaoVO arquivoOperacaoVO = new ArquivoOperacaoVO();

                        // Selects link rows of the same operation and company whose IsPadrao is
                        // true, which are the current defaults that must be cleared.
                        IList<IManagedEntity> arquivosOperacoes =
                        em.GetAll(arquivoOperacaoVO,
                                  ExpressionList.New(() => arquivoOperacaoVO.Arquivo.Id,
                                                     () => arquivoOperacaoVO.Operacao.Id,
                                                     () => arquivoOperacaoVO.Operacao.Empresa.Id),
                                  DetachedCriteria.New(() => arquivoOperacaoVO.Operacao.Id == arquivoOperacao.Operacao.Id,
                                                       () => arquivoOperacaoVO.Operacao.Empresa.Id == arquivoOperacao.Operacao.Empresa.Id,
                                                       () => arquivoOperacaoVO.IsPadrao));
                        // Each save writes only IsPadrao. If the selected row is already the
                        // default it is cleared here and set again below, still in the same
                        // transaction.
                        foreach (ArquivoOperacaoVO arquivo in arquivosOperacoes)
                        {
                            arquivo.MakeLoaded();

                            arquivo.IsPadrao = false;

                            em.Save(arquivo, () => arquivo.IsPadrao);
                        }

                        // MakeLoaded is called before saving, as with the rows in the loop above.
                        arquivoOperacao.MakeLoaded();

                        arquivoOperacao.DataModificacao = DateTime.Now;
                        arquivoOperacao.IsPadrao = true;

                        // Only IsPadrao and DataModificacao are passed to Save, so the stamp
                        // records when the default changed.
                        em.Save(arquivoOperacao, () => arquivoOperacao.IsPadrao, () => arquivoOperacao.DataModificacao);

                        em.CommitTransaction();

                        GridUpload.GridPanel.Reload();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                };
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Deletes the file record only when GetArquivoCount finds no remaining link rows that
        /// reference it.
        /// </summary>
        void CheckDelete(IEntityManager em, ArquivoUploadVO arquivo)
        {
            if(GetArquivoCount(em, arquivo) == 0)
            {
                em.Delete(arquivo);
            }
        }

        /// <summary>
        /// Builds a SELECT COUNT over the link table, filtered on the file id, and runs it as a
        /// scalar on the given manager. Passing the caller's manager keeps the query inside its
        /// open transaction.
        /// </summary>
        public static int GetArquivoCount(IEntityManager em, ArquivoUploadVO arquivo)
        {
            ArquivoOperacaoVO arquivoOperacaoVO = new ArquivoOperacaoVO();

            DBSelectQuery query = DBQuery.Select().Field(DBAggregate.Aggregate(AggregateFunction.Count, DBField.Field(() => arquivoOperacaoVO.Arquivo))).
                From(arquivoOperacaoVO).
                WhereField(arquivoOperacaoVO.TableAttribute.Name, () => arquivoOperacaoVO.Arquivo.Id, Compare.Equal, DBConst.Int32(arquivo.Id));

            // The SQL text is built for the dialect reported by the manager's DatabaseSqlBuilder.
            string sql = query.ToSQLString(em.DatabaseSqlBuilder());

            return em.ExecuteScalar<int>(sql);
        }

        /// <summary>
        /// Opens the image window for exactly one selected row, showing its comment and the full
        /// decompressed file.
        /// </summary>
        void MenuVisualizarClick_Event(object sender, DirectEventArgs e)
        {

            // Earlier content is cleared first, so an early return leaves nothing from a previous
            // view on screen.
            commentsSelected.Html = "";
            imageSelected.ImageUrl = "";

            List<ArquivoOperacaoVO> arquivos = CarregaArquivos(true);

            // CarregaArquivos returns null after showing its own message, or an empty list when no
            // key matched, so nothing more is shown.
            if (arquivos == null || arquivos.Count < 1)
            {
                return;
            }
                

            ArquivoOperacaoVO arquivo = arquivos.FirstOrDefault();

            

            if (arquivo != null)
            {

                // The comment is HTML-encoded before it is placed in the table markup.
                if(arquivo.Arquivo.Comentario != "")
                {
                    commentsSelected.Html = string.Format(@"
                                            <table>
                                            <tr>
                                              <td>{0}</td>
                                            </tr>
                                            </table>", System.Web.HttpUtility.HtmlEncode(arquivo.Arquivo.Comentario));
                }

                // A non-null thumbnail is treated as proof the file is an image; only then is the
                // stored content decompressed and shown.
                if (arquivo.Arquivo.Miniatura != null)
                {
                    byte[] byteArray = CompressUtils.UnZipToBytes(arquivo.Arquivo.Arquivo);

                    // The pixel width is measured from the decoded bytes and passed to the script
                    // below as the zoom base.
                    int width = UploadConsts.Base64Width(byteArray);
                    // The image is embedded as a base64 data URL, so no separate image request is
                    // made.
                    imageSelected.ImageUrl = "data:image/png;base64," + Convert.ToBase64String(byteArray);

                    // Resets the zoom state for the new image: widthOriginal becomes its width,
                    // fator becomes 1.0 and the label reads "100.0%". For a 800 px image, later
                    // choosing 50% gives 400 px.
                    ControlUtils.Call(string.Format(@"
                        window.widthOriginal = {2};
                        window.fator = 1.0;
                        $('#{0}').width({2});
                        $('#{1}').text(String((1 * 100).toFixed(1)) + '%');
                    ", imageSelected.ClientID, lblPorcentagemAtual.ClientID, width));

                    windowRetorno.Show();
                }
                else
                {
                    ControlUtils.ShowMessageBox("O arquivo selecionado não é uma imagem.");
                }
            }
        }

        /// <summary>
        /// Sends the selected file's stored name and decompressed bytes as a download; it also runs
        /// from the window's download button.
        /// </summary>
        void MenuDownloadClick_Event(object sender, DirectEventArgs e)
        {
            try
            {
                // With true, more than one selected row is rejected, so the loop below handles at
                // most one file.
                List<ArquivoOperacaoVO> arquivos = CarregaArquivos(true);

                if (arquivos == null || arquivos.Count < 1)
                {
                    return;
                }


                foreach (ArquivoOperacaoVO arquivo in arquivos)
                {
                    if (arquivo == null)
                    {
                        ControlUtils.ShowNotificationError("Nenhuma Linha Selecionada!");
                    }
                    else
                    {
                        UploadConsts.StreamFileToBrowser(arquivo.Arquivo.NomeArquivo, CompressUtils.UnZipToBytes(arquivo.Arquivo.Arquivo));
                    }
                }

            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Event handlers are attached on every request, because server-side handlers are not kept
        /// between requests. The zoom script is registered only on the first load.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {

                // The query values arrive encrypted; "tag" is used only for the panel title.
                if (this.Page.Request.QueryString.Count > 0)
                {
                    NameValueCollection col = this.Page.Request.QueryString;

                    cOperacao = EncryptUtils.Decrypt(col["cOperacao"]);
                    TabId = EncryptUtils.Decrypt(col["tabId"]);

                    PanelUpload.Title = string.Format("Arquivos do {0}", EncryptUtils.Decrypt(col["tag"]));
                }

                // When the query string is empty, cOperacao stays null and is still passed to
                // GetEntityByKeys.
                OperacaoVO operacaoVo = new OperacaoVO();
                OperacaoVO = EntityUtils.GetEntityByKeys<OperacaoVO>(operacaoVo, cOperacao);


                
                // Page.Master is the inner master page; the grid receives that master's own
                // master.
                GridUpload.Master = (MasterPage)Master.Master;
                GridUpload.GridPanel.HiddenPreFilters = HiddenPreFilters;
                // PrepareGrid defines the columns and PrepareGridFilters the filters, and the grid
                // calls both when it builds itself.
                GridUpload.PrepareGrid += GridLoad;
                GridUpload.PrepareGridFilters += GridUpload_PrepareGridFilters;

                // The window's download button reuses the menu handler, which reads the grid
                // selection again. The same IsUpload rule applies to it.
                btnWindowDownload.DirectEvents.Click.Event += MenuDownloadClick_Event;
                btnWindowDownload.DirectEvents.Click.IsUpload = true;

                btnWindowVoltar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(btnWindowVoltar_Click);

                if (!IsPostBack)
                {

                    btnVoltar.Listeners.Click.Handler = ControlUtils.GetDestroyParentControl();

                    // Zoom script: wheel up adds 0.1 to fator while it is below 4, and wheel down
                    // subtracts 0.1 while it is above 0.2. The new width is widthOriginal times
                    // fator. A fator of 1.5 on an 800 px image gives 1200 px and the label
                    // "150.0%". If widthOriginal is still 0, the image's current width is read
                    // first.
                    ControlUtils.Call(string.Format(
    @"
window.widthOriginal = 0;
window.fator = 1.0;

$('#{0}').bind('mousewheel', function (e) {{
    if (e.originalEvent.wheelDelta / 120 > 0) {{
        if (window.fator < 4){{
            setTamanhoImagem(window.fator + 0.1);
        }}
    }}
    else {{
        if (window.fator > 0.2){{
            setTamanhoImagem(window.fator - 0.1);
        }}
    }}
}});

function setTamanhoImagem(fat) {{
    if(window.widthOriginal == 0){{
       window.widthOriginal = $('#{1}').width(); 
    }}
    
    window.fator = fat;
	var novoTam = window.widthOriginal * window.fator;
    $('#{1}').width(novoTam);

    $('#{2}').text(String((window.fator * 100).toFixed(1)) + '%');
}};
",
pnlImagem.ClientID,
imageSelected.ClientID,
lblPorcentagemAtual.ClientID));
                    // The split button and each menu entry set an absolute factor through the same
                    // setTamanhoImagem function.
                    btnPorcentagem.Listeners.Click.Handler = "setTamanhoImagem(1.0);";
                    menuItem20.Listeners.Click.Handler = "setTamanhoImagem(0.2);";
                    menuItem50.Listeners.Click.Handler = "setTamanhoImagem(0.5);";
                    menuItem70.Listeners.Click.Handler = "setTamanhoImagem(0.7);";
                    menuItem100.Listeners.Click.Handler = "setTamanhoImagem(1.0);";
                    menuItem150.Listeners.Click.Handler = "setTamanhoImagem(1.5);";
                    menuItem200.Listeners.Click.Handler = "setTamanhoImagem(2.0);";
                    menuItem400.Listeners.Click.Handler = "setTamanhoImagem(4.0);";
                }

            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }


        /// <summary>
        /// Creates the row context menu and links it to the grid; it must run before OnInit adds
        /// items to it.
        /// </summary>
        private void ConfigureGridContextMenu()
        {
            this.contextMenu = new Ext.Net.Menu();
            this.contextMenu.ID = "contextMenu";
            this.contextMenu.EnableScrolling = true;

            // The menu becomes a child of the grid panel so it is rendered with it, and
            // ContextMenuID ties the two together on the client.
            GridUpload.GridPanel.Items.Add(this.contextMenu);

            GridUpload.GridPanel.ContextMenuID = this.contextMenu.ID;

            // Right-click suppresses the browser's menu and selects the clicked row, so the
            // context actions act on that row through the selection model.
            GridUpload.GridPanel.Listeners.RowContextMenu.Handler =
                @"e.preventDefault(); this.getSelectionModel().selectRow(rowIndex);";
        }

        /// <summary>
        /// Hides the image window and drops the data URL held by the image control.
        /// </summary>
        private void btnWindowVoltar_Click(object sender, DirectEventArgs e)
        {
            windowRetorno.Hide();
            imageSelected.ImageUrl = "";
        }

        /// <summary>
        /// The pre-filters are fixed to the operation loaded in Page_Load, so the grid lists only
        /// that operation's links.
        /// </summary>
        private void GridUpload_PrepareGridFilters()
        {
            ArquivoOperacaoVO entityInstance = new ArquivoOperacaoVO();

            GridUpload.GridPanel.InitFilters(entityInstance, false, false, false);
            // The third argument is true on both pre-filters.
            GridUpload.GridPanel.AddPreFilter(() => entityInstance.Operacao.Id, OperacaoVO.Id, true);
            GridUpload.GridPanel.AddPreFilter(() => entityInstance.Operacao.Empresa.Id, OperacaoVO.Empresa.Id, true);
            
            // The only filter the user sees is the stored file name, labelled "Nome".
            GridUpload.GridPanel.AddFilter(() => entityInstance.Arquivo.NomeArquivo, "Nome");
        }

        /// <summary>
        /// Sets the row type to the file-operation link and declares the columns, reaching into the
        /// linked file for most of them.
        /// </summary>
        private void GridLoad(ConsultaEventArgs args)
        {
            try
            {
                ArquivoOperacaoVO entityInstance = new ArquivoOperacaoVO();

                args.GridPanel.SearchConfig.EntityInstance = entityInstance;
                args.GridPanel.EntityType = entityInstance.GetType();


                // The thumbnail column cannot be sorted; PictureRenderer gets 100 and 70 as its
                // arguments.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Arquivo.Miniatura, 
                                                                    new ColumnMetaData()
                                                                        {Sortable = false,
                                                                        Header = "Miniatura", 
                                                                        Width = 60, 
                                                                        Renderer = new PictureRenderer(100, 70)});

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Arquivo.NomeArquivo, 
                                                                    new ColumnMetaData(){
                                                                        Header = "Nome", 
                                                                        Width = 20,
                                                                        Renderer = new PelnoDex.Web.UI.Rendering.Renderer(),
                                                                        Alignment = Ext.Net.Alignment.Left});

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Arquivo.DataEnvio, 
                                                                    new ColumnMetaData(){
                                                                        Header = "Data Envio",
                                                                        Width = 20, 
                                                                        Renderer = new DateRenderer(), 
                                                                        Alignment = Ext.Net.Alignment.Right});
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Arquivo.TamanhoArquivo,  
                                                                    new ColumnMetaData(){
                                                                        Header = "Tamanho", 
                                                                        Width = 20,
                                                                        Renderer = new FileSizeRenderer(), 
                                                                        Alignment = Ext.Net.Alignment.Center});

                // The default flag is shown as a green check; the lambda casts the cell value to
                // bool to choose it.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.IsPadrao, 
                                                                    new ColumnMetaData(){
                                                                        Sortable = false, 
                                                                        Header = "", 
                                                                        Fixed =true, 
                                                                        Width = 25, 
                                                                        Renderer = RendererUtils.GreenCheck(x => (bool)x)});
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Loads the selected rows with the file content, name, thumbnail and comment. On a
        /// selection error it shows a message and returns null, so callers must check for null.
        /// </summary>
        private List<ArquivoOperacaoVO> CarregaArquivos(bool selecionaUm=false)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    RowSelectionModel selectionModel = GridUpload.GridPanel.SelectionModel.Primary as RowSelectionModel;

                    if (selectionModel.SelectedRows.Count < 1)
                        throw new Exception("É necessário selecionar uma linha do grid!");

                    // selecionaUm only limits the row count; with false, several rows are loaded
                    // in selection order.
                    if (selectionModel.SelectedRows.Count > 1 && selecionaUm)
                        throw new Exception("Selecione apenas uma linha do grid.");

                    List<ArquivoOperacaoVO> retorno = new List<ArquivoOperacaoVO>();

                    foreach (SelectedRow row in selectionModel.SelectedRows)
                    {
                        string ID = row.RecordID;


                        ArquivoOperacaoVO arquivoOperacaoVO = new ArquivoOperacaoVO();


                        // Each RecordID becomes key criteria for a query that fetches the four
                        // file properties needed by view and download.
                        IList<ArquivoOperacaoVO> arquivoOperacao = em.Query(arquivoOperacaoVO, ExpressionList.New(() => arquivoOperacaoVO.Arquivo.Arquivo,
                                                                                                                  () => arquivoOperacaoVO.Arquivo.NomeArquivo,
                                                                                                                  () => arquivoOperacaoVO.Arquivo.Miniatura,
                                                                                                                  () => arquivoOperacaoVO.Arquivo.Comentario)).Where(DetachedCriteria.NewFromKeys(arquivoOperacaoVO, ID)).ToList<ArquivoOperacaoVO>();

                        // A key that matches no row adds nothing, so the list can be shorter than
                        // the selection.
                        ArquivoOperacaoVO arquivoOperacaoFirst = arquivoOperacao.FirstOrDefault();

                        if(arquivoOperacaoFirst != null)
                        {
                            retorno.Add(arquivoOperacaoFirst);
                        }
                    }

                    return retorno;
                }
                catch (Exception ex)
                {
                    // The error is shown here instead of being thrown, so callers see null and
                    // stop without a second message.
                    ControlUtils.ShowMessageBox(ex.Message);
                    return null;
                }
            }
        }

        /// <summary>
        /// Hides the base Master with a typed version; Page_Load uses its own Master to reach the
        /// outer master page.
        /// </summary>
        public PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master
        {
            get
            {
                return (WMGenericBase)Page.Master;
            }
        }
    }
}
