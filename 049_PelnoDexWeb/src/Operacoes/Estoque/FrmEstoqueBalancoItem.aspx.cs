/*
 * Runs the item screen of a stock count ("balanço"): users record counted quantities per package,
 * and supervisors import current stock, cancel items, and confirm the count into stock movements.
 * Every server handler decodes the count's key from the encrypted BalancoPrimaryKey request value
 * and reloads what it needs, so the page keeps no count state between requests. The grid lists the
 * items, and the launch and import windows write to them. Each write runs in its own
 * entity-manager transaction that is rolled back on any failure. The supervisor check gates the
 * menu items, the extra grid columns, the totals panel, and most server handlers. Confirming the
 * count turns each difference between counted and current stock into an entry or exit movement and
 * marks the count as concluded.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Extensions;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Preferencias.Usuario.Cadastro;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Estoque;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Estoque;
using PelnoDex.Domain.Enums.Estoque;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Util;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Linq.Expressions;
using Ext.Net;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Utils;
using System.Diagnostics.Contracts;
using PelnoDex.Business.Preferencias.Usuario;
using PelnoDex.Web.Gui.Web.Pages;

namespace PelnoDex.Web.Operacoes.Estoque
{
    /// <summary>
    /// Page class behind the count-item screen. The supervisor menu handlers are DirectMethods
    /// called from client confirmation dialogs, while the other actions are server DirectEvents on
    /// menu items and buttons.
    /// </summary>
    public class FrmEstoqueBalancoItem : WPGenerica
    {
        #region Controls

        protected BorderLayout layoutPrincipal1;
        protected PButton btnVoltar;
        protected PWindow windowBalancoItem;
        protected Toolbar WindowToolbar;
        protected PButton btnConfirmarItem;
        protected PButton btnCancelarItem;
        /// <summary>
        /// Scanner mode. When checked, a finished product search confirms the item at once. After a
        /// launch the window stays open with the fields reset, ready for the next read.
        /// </summary>
        protected PCheckBox chkLeitor;
        /// <summary>
        /// Only matters in scanner mode after a launch. It chooses whether focus returns to the
        /// quantity field or to the product search field.
        /// </summary>
        protected PCheckBox chkManterFocoEstoque;
        /// <summary>
        /// Holds "editando" while an existing item is being edited and an empty string while
        /// launching. btnConfirmarItem_Click reads it to decide between replacing the counted
        /// quantity and adding to it.
        /// </summary>
        protected PHidden hiddenOperacao;
        /// <summary>
        /// Quantity typed in units of the chosen package. Confirmation multiplies it by the
        /// package's QtdeEmbalagem before storing it on the item.
        /// </summary>
        protected PTextBox txtEstoqueContabilizado;
        protected CompositeField CompositeField4;
        protected PEntitySearchField txtProdutoEmbalagem;
        protected PTextBox txtProdutoEmbalagemDescricao;
        protected PSmallButton btnProdutoSearchComplete;
        protected PWindow windowBalancoImportar;
        protected Toolbar Toolbar1;
        protected PButton btnConfirmarImportar;
        protected PButton btnCancelarImportar;
        /// <summary>
        /// Read by btnCorfirmarImportar_Click. When unchecked, packages that already have an item
        /// in this count are skipped. When checked, they are saved again with a counted quantity of
        /// zero.
        /// </summary>
        protected PCheckBox chkImportarSobrescrever;
        protected CompositeField cpfNCM;
        protected PEntitySearchField txtNCM;
        protected PTextBox txtNCMDescricao;
        protected CompositeField cpfMarca;
        protected PEntitySearchField txtMarca;
        protected PTextBox txtMarcaDescricao;
        protected CompositeField cpfGrupo;
        protected PEntitySearchField txtGrupo;
        protected PTextBox txtGrupoDescricao;
        protected CompositeField cpfSubgrupo;
        protected PEntitySearchField txtSubGrupo;
        protected PTextBox txtSubGrupoDescricao;
        protected CompositeField cpfSsecao;
        protected PEntitySearchField txtSecao;
        protected PTextBox txtSecaoDedscricao;
        protected CompositeField cpfFamilia;
        protected PEntitySearchField txtFamilia;
        protected PTextBox txtFamiliaDescricao;
        protected CompositeField cpfLinha;
        protected PEntitySearchField txtLinha;
        protected PTextBox txtDescLinha;
        /// <summary>
        /// Handed to the grid in Page_Load as its hidden pre-filter holder.
        /// consulta_PrepareGridFilters uses it to keep the grid limited to this count.
        /// </summary>
        protected PHidden hiddenPreFilters;
        /// <summary>
        /// Hosts the item grid and the Ações menu that OnInit fills.
        /// </summary>
        protected UcConsulta consulta;
        /// <summary>
        /// Shows the count's observation, date and totals. On first load it is hidden for users who
        /// are not balance supervisors.
        /// </summary>
        protected PPanel panelInformacoes;
        protected PTextArea txtObservacao;
        protected PDateBox txtDataPrevisao;
        /// <summary>
        /// Together with the next two labels, filled only by CalcularTotal.
        /// </summary>
        protected PLabel lblTotalAtual;
        protected PLabel lblTotalLancado;
        protected PLabel lblTotalDiferenca;

        #endregion Controls

        /// <summary>
        /// Runs the grid locking setup in PreInit, after the base page's PreInit and before any
        /// control is initialized.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            UcGridPanel.SetLockingGridView(Context);
        }

        #region Events

        /// <summary>
        /// Builds the Ações menu on every request, postbacks included. Dynamically added controls
        /// and their server click handlers only exist on a request if they are recreated before
        /// events are dispatched.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            #region Menu Acao

            // LANÇAR
            PMenuItem menuLancarBalancoItem = new PMenuItem();
            menuLancarBalancoItem.ID = "menuLancarBalancoItem";
            menuLancarBalancoItem.Text = "Lançar Item";
            menuLancarBalancoItem.IconCls = "css-class-btnIncluir";
            menuLancarBalancoItem.DirectEvents.Click.Event += menuLancarBalancoItem_Click;
            consulta.AddMenuItemAcoes(menuLancarBalancoItem);

            // EDITAR
            PMenuItem menuEditarBalancoItem = new PMenuItem();
            menuEditarBalancoItem.ID = "menuEditarBalancoItem";
            menuEditarBalancoItem.Text = "Editar Item";
            menuEditarBalancoItem.IconCls = "css-class-btnEditar";
            menuEditarBalancoItem.DirectEvents.Click.Event += menuEditarBalancoItem_Click;
            consulta.AddMenuItemAcoes(menuEditarBalancoItem);

            //IMPORTAR
            PMenuItem menuImportarEmbalagens = new PMenuItem();
            menuImportarEmbalagens.ID = "menuImportarEmbalagens";
            menuImportarEmbalagens.Text = "Importar Embalagens";
            menuImportarEmbalagens.IconCls = "css-class-icon-RemessaRetorno";
            menuImportarEmbalagens.DirectEvents.Click.Event += menuImportarEmbalagens_Click;
            consulta.AddMenuItemAcoes(menuImportarEmbalagens);

            //IMPORTAR
            if (PreferenciaUsuarioEstoqueBusiness.IsSupervisorBalanco(PageUtils.GetEmpresaLogada(Page), PageUtils.GetUsuarioLogado(Page)))
            {
                PMenuItem menuImportarTodasEmbalagens = new PMenuItem();
                menuImportarTodasEmbalagens.ID = "menuImportarTodasEmbalagens";
                menuImportarTodasEmbalagens.Text = "Importar Todas Embalagens";
                menuImportarTodasEmbalagens.IconCls = "css-class-icon-RemessaRetorno";
                menuImportarTodasEmbalagens.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Confirmação", "Para importar o estoque atual de todas as embalagens é necessário excluir todos os lançamentos atuais para este balanço. Tem certeza que deseja realizar esta ação?",
                    menuImportarTodasEmbalagens_Click);
                consulta.AddMenuItemAcoes(menuImportarTodasEmbalagens);

                //IMPORTAR CONTABILIZANDO O ESTOQUE ATUAL COMO ESTOQUE FISCAL ATUAL
                PMenuItem menuImportarTodasEmbalagensContabilizadoEstoqueFiscal = new PMenuItem();
                menuImportarTodasEmbalagensContabilizadoEstoqueFiscal.ID = "menuImportarTodasEmbalagensContabilizadoEstoqueFiscal";
                menuImportarTodasEmbalagensContabilizadoEstoqueFiscal.Text = "Importar Todas Embalagens Contabilizando Estoque Fiscal";
                menuImportarTodasEmbalagensContabilizadoEstoqueFiscal.IconCls = "css-class-icon-RemessaRetorno";
                menuImportarTodasEmbalagensContabilizadoEstoqueFiscal.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Confirmação", "Para importar o estoque atual de todas as embalagens contabilizando o Estoque Fiscal é necessário excluir todos os lançamentos atuais para este balanço. Tem certeza que deseja realizar esta ação?",
                    menuImportarTodasEmbalagensContabilizadoEstoqueFiscal_Click);
                consulta.AddMenuItemAcoes(menuImportarTodasEmbalagensContabilizadoEstoqueFiscal);

                //CANCELAR
                PMenuItem menuCancelarBalancoItem = new PMenuItem();
                menuCancelarBalancoItem.ID = "menuCancelarBalancoItem";
                menuCancelarBalancoItem.Text = "Cancelar Item";
                menuCancelarBalancoItem.IconCls = "css-class-btnCancelar";
                menuCancelarBalancoItem.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Confirmação", "Deseja realmente cancelar o item?",
                    menuCancelarBalancoItem_Click);
                consulta.AddMenuItemAcoes(menuCancelarBalancoItem);

                //CANCELAR
                PMenuItem menuCancelarTodosBalancoItem = new PMenuItem();
                menuCancelarTodosBalancoItem.ID = "menuCancelarTodosBalancoItem";
                menuCancelarTodosBalancoItem.Text = "Cancelar Todos os Itens";
                menuCancelarTodosBalancoItem.IconCls = "css-class-btnCancelar";
                menuCancelarTodosBalancoItem.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Confirmação", "Deseja realmente cancelar todos os itens?",
                    menuCancelarTodosBalancoItem_Click);
                consulta.AddMenuItemAcoes(menuCancelarTodosBalancoItem);

                //CONFIRMAR BALANCO
                PMenuItem menuConfirmarBalanco = new PMenuItem();
                menuConfirmarBalanco.ID = "menuConfirmarBalanco";
                menuConfirmarBalanco.Text = "Confirmar Balanço";
                menuConfirmarBalanco.IconCls = "css-class-btnConfirmar";
                menuConfirmarBalanco.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Confirmação", "Deseja realmente alterar o estoque?",
                    menuConfirmarBalanco_Click);
                consulta.AddMenuItemAcoes(menuConfirmarBalanco);
            }

            #endregion

        }

        /// <summary>
        /// Called from the confirmation dialog of "Confirmar Balanço". It writes one stock movement
        /// per item whose counted quantity differs from current stock, then marks the count as
        /// concluded. All writes share a single transaction, so a failure on any item leaves stock
        /// and the count unchanged.
        /// </summary>
        [DirectMethod(ShowMask = true, Namespace = "PelnoDex.Web.Operacoes.Estoque")]
        public void menuConfirmarBalanco_Click(bool result)
        {
            try
            {
                // A false result means the user answered no in the dialog, so nothing happens.
                if (!result)
                {
                    return;
                }

                // The menu is only built for supervisors, but the permission is checked again here
                // because the DirectMethod can be called on its own.
                if (!PreferenciaUsuarioEstoqueBusiness.IsSupervisorBalanco(PageUtils.GetEmpresaLogada(Page), PageUtils.GetUsuarioLogado(Page)))
                {
                    throw new Exception("Usuário sem permissão de supervisor de balanço.");
                }

                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        em.BeginTransaction();
                        UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);


                        EstoqueBalancoVO estoqueBalanco = new EstoqueBalancoVO();
                        estoqueBalanco.SetPrimaryKey(EncryptUtils.Decrypt(Request["BalancoPrimaryKey"]));
                        // Loads only the company id and the date. The company is then reused as
                        // the owner of every generated movement.
                        estoqueBalanco = EntityUtils.GetEntityByCriteria<EstoqueBalancoVO>(em, estoqueBalanco, ExpressionList.New(
                            () => estoqueBalanco.Empresa.Id,

                            () => estoqueBalanco.Data)
                        , DetachedCriteria.NewFromKeys(estoqueBalanco, estoqueBalanco.PrimaryKey));

                        EmpresaVO empresa = estoqueBalanco.Empresa;

                        EstoqueBalancoItemVO balancoEstoqueItem = new EstoqueBalancoItemVO();

                        // Reads every item of this count, filtered by both count id and company,
                        // with the two quantities and the package id and description that the
                        // movement texts need.
                        IList<EstoqueBalancoItemVO> balancoEstoqueItemList = em.GetAllList<EstoqueBalancoItemVO>(balancoEstoqueItem, ExpressionList.New(
                            () => balancoEstoqueItem.EstoqueAtual,
                            () => balancoEstoqueItem.EstoqueContabilizado,
                            () => balancoEstoqueItem.ProdutoEmbalagem.Descricao,
                            () => balancoEstoqueItem.ProdutoEmbalagem.Id)
                        , DetachedCriteria.New(() => balancoEstoqueItem.EstoqueBalanco.Id == estoqueBalanco.Id,
                                               () => balancoEstoqueItem.EstoqueBalanco.Empresa.Id == estoqueBalanco.Empresa.Id)
                        );

                        // An empty count throws before any write. The outer catch shows the
                        // message, and the transaction is rolled back by the inner catch.
                        if (balancoEstoqueItemList.Count == 0)
                        {
                            throw new Exception("Balanço sem produtos ajustados.");
                        }

                        // The movement depends on the sign of the difference. For example, counted
                        // 15 against current 12 saves an entry of 3, counted 8 against current 12
                        // saves an exit of 4, and equal quantities save nothing.
                        foreach (EstoqueBalancoItemVO balancoItem in balancoEstoqueItemList)
                        {
                            EstoqueBalancoItemVO itemAux = balancoItem;
                            if (itemAux.EstoqueContabilizado > itemAux.EstoqueAtual)
                            {
                                decimal estoqueAjustar = itemAux.EstoqueContabilizado - itemAux.EstoqueAtual;

                                EntradaEstoqueVO entradaEstoque = new EntradaEstoqueVO();
                                entradaEstoque.Empresa = empresa;
                                // Every movement gets its own operation record, and that record
                                // must be saved before the movement that references it. The
                                // operation description is reused as the movement observation.
                                entradaEstoque.Operacao = OperacaoBusiness.GerarOperacao(empresa, usuario, true);
                                entradaEstoque.Operacao.Descricao = string.Format("Estoque Balanço [{3}] - Entrada de Estoque Produto[{0} - {1}] Quantidade: {2}", itemAux.ProdutoEmbalagem.Id, GetDescricaoEmbalagemResumida(itemAux), estoqueAjustar.FormatDecimal(), estoqueBalanco.Id);
                                entradaEstoque.Observacao = entradaEstoque.Operacao.Descricao;
                                entradaEstoque.Quantidade = estoqueAjustar;
                                entradaEstoque.ProdutoEmbalagem = itemAux.ProdutoEmbalagem;
                                entradaEstoque.DataHora = DateTime.Now;

                                em.Save(entradaEstoque.Operacao);
                                em.Save(entradaEstoque);
                            }
                            else if (itemAux.EstoqueContabilizado < itemAux.EstoqueAtual)
                            {
                                decimal estoqueAjustar = itemAux.EstoqueAtual - itemAux.EstoqueContabilizado;

                                SaidaEstoqueVO saidaEstoque = new SaidaEstoqueVO();
                                saidaEstoque.Empresa = empresa;
                                saidaEstoque.Operacao = OperacaoBusiness.GerarOperacao(empresa, usuario, true);
                                saidaEstoque.Operacao.Descricao = string.Format("Estoque Balanço [{3}] - Saída de Estoque Produto[{0} - {1}] Quantidade: {2}", itemAux.ProdutoEmbalagem.Id, GetDescricaoEmbalagemResumida(itemAux), estoqueAjustar.FormatDecimal(), estoqueBalanco.Id);
                                saidaEstoque.Observacao = saidaEstoque.Operacao.Descricao;
                                saidaEstoque.Quantidade = estoqueAjustar;
                                saidaEstoque.ProdutoEmbalagem = itemAux.ProdutoEmbalagem;
                                saidaEstoque.DataHora = DateTime.Now;

                                em.Save(saidaEstoque.Operacao);
                                em.Save(saidaEstoque);
                            }
                        }

                        // Only the Estado column is written back. That keeps the partially loaded
                        // count entity from overwriting other columns.
                        estoqueBalanco.Estado = EstoqueBalancoEstadoEnum.Concluido;
                        em.Save(estoqueBalanco, () => estoqueBalanco.Estado);

                        // The conclusion log is written through the same entity manager, so it is
                        // committed or rolled back together with the movements.
                        EstoqueBusiness.BalancoConcluidoLog(em, estoqueBalanco, empresa, usuario);


                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }

                // Reached only after a successful commit. It reports success and closes the parent
                // container that hosts this page.
                ControlUtils.ShowMessageBox("Estoque ajustado com sucesso.");

                ControlUtils.Call(ControlUtils.GetDestroyParentControl());

                // The stock refresh procedure runs after the transaction has been committed and
                // disposed, so it sees the new movements. A failure here is still reported by the
                // outer catch, but the count stays concluded.
                EstoqueBusiness.ExecuteProcedureAtualizarEstoque();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Opens the item window in launch mode. The quantity is reset to 1, the product is
        /// cleared, and hiddenOperacao is emptied, so confirming adds to any existing item for the
        /// package.
        /// </summary>
        private void menuLancarBalancoItem_Click(object sender, DirectEventArgs e)
        {
            try
            {
                txtEstoqueContabilizado.SetTextValue(1);
                txtProdutoEmbalagem.Clear();
                hiddenOperacao.SetValueCall(string.Empty);

                windowBalancoItem.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }

        }

        /// <summary>
        /// Opens the item window in edit mode for the selected grid row. This requires a selection.
        /// </summary>
        private void menuEditarBalancoItem_Click(object sender, DirectEventArgs e)
        {
            try
            {
                if (consulta.GetSelectedId == null)
                {
                    throw new Exception("É necessário selecionar um balanço.");
                }

                EstoqueBalancoItemVO balancoEstoqueItem = new EstoqueBalancoItemVO();
                balancoEstoqueItem = consulta.GetSelectedEntity<EstoqueBalancoItemVO>(ExpressionList.New(
                    () => balancoEstoqueItem.ProdutoEmbalagem.Id,
                    () => balancoEstoqueItem.ProdutoEmbalagem.Descricao,
                    () => balancoEstoqueItem.EstoqueContabilizado)
                );

                // Clears every field in the window before filling it, so values from a previous
                // launch do not leak into the edit.
                ControlUtils.LimpaTodosOsCamposNoContainer(windowBalancoItem);

                // Setting "editando" makes btnConfirmarItem_Click replace the counted quantity and
                // close the window instead of adding to it.
                hiddenOperacao.SetValueCall("editando");
                txtProdutoEmbalagem.SearchEntity<ProdutoEmbalagemVO>(balancoEstoqueItem.ProdutoEmbalagem);
                txtEstoqueContabilizado.SetTextValue(balancoEstoqueItem.EstoqueContabilizado);

                windowBalancoItem.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the filtered import window with all of its filter fields cleared.
        /// </summary>
        private void menuImportarEmbalagens_Click(object sender, DirectEventArgs e)
        {
            try
            {
                ControlUtils.LimpaTodosOsCamposNoContainer(windowBalancoImportar);
                windowBalancoImportar.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }


        /// <summary>
        /// Deletes the selected item after confirmation and a server-side supervisor check. The
        /// entity is read with its package, count and company ids before it is handed to
        /// DeleteSingleOperation.
        /// </summary>
        [DirectMethod(ShowMask = true, Namespace = "PelnoDex.Web.Operacoes.Estoque")]
        public void menuCancelarBalancoItem_Click(bool result)
        {
            try
            {
                if (!result)
                {
                    return;
                }

                if (!PreferenciaUsuarioEstoqueBusiness.IsSupervisorBalanco(PageUtils.GetEmpresaLogada(Page), PageUtils.GetUsuarioLogado(Page)))
                {
                    throw new Exception("Usuário sem permissão de supervisor de balanço.");
                }

                if (consulta.GetSelectedId == null)
                {
                    throw new Exception("É necessário selecionar um item.");
                }

                EstoqueBalancoItemVO balancoEstoqueItem = new EstoqueBalancoItemVO();
                balancoEstoqueItem = consulta.GetSelectedEntity<EstoqueBalancoItemVO>(ExpressionList.New(
                    () => balancoEstoqueItem.ProdutoEmbalagem.Id,
                    () => balancoEstoqueItem.EstoqueBalanco.Id,
                    () => balancoEstoqueItem.EstoqueBalanco.Empresa.Id)
                );

                EntityUtils.DeleteSingleOperation(balancoEstoqueItem);

                consulta.ReloadGrid();

                // Totals are recalculated after the grid reload so the labels match the rows that
                // remain.
                CalcularTotal();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);

            }
        }

        /// <summary>
        /// Deletes every item of this count in one transaction, filtered by count id and company.
        /// </summary>
        [DirectMethod(ShowMask = true, Namespace = "PelnoDex.Web.Operacoes.Estoque")]
        public void menuCancelarTodosBalancoItem_Click(bool result)
        {
            try
            {
                if (!result)
                {
                    return;
                }

                if (!PreferenciaUsuarioEstoqueBusiness.IsSupervisorBalanco(PageUtils.GetEmpresaLogada(Page), PageUtils.GetUsuarioLogado(Page)))
                {
                    throw new Exception("Usuário sem permissão de supervisor de balanço.");
                }

                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        em.BeginTransaction();

                        EstoqueBalancoVO estoqueBalanco = new EstoqueBalancoVO();
                        estoqueBalanco.SetPrimaryKey(EncryptUtils.Decrypt(Request["BalancoPrimaryKey"]));
                        estoqueBalanco = estoqueBalanco.FillEntity(em, ExpressionList.New(
                            () => estoqueBalanco.Empresa.Id,
                            () => estoqueBalanco.Data)
                        );

                        EstoqueBalancoItemVO balancoEstoqueItem = new EstoqueBalancoItemVO();

                        em.Delete(balancoEstoqueItem, DetachedCriteria.New(() => balancoEstoqueItem.EstoqueBalanco.Id == estoqueBalanco.Id,
                                                                           () => balancoEstoqueItem.EstoqueBalanco.Empresa.Id == estoqueBalanco.Empresa.Id)
                        );


                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw new Exception("Erro ao cancelar todos os itens");
                    }
                }

                consulta.ReloadGrid();

                CalcularTotal();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);

            }
        }

        /// <summary>
        /// Confirmed "Importar Todas Embalagens": rebuilds the items from current stock with a
        /// counted quantity of zero.
        /// </summary>
        [DirectMethod(ShowMask = true, Namespace = "PelnoDex.Web.Operacoes.Estoque")]
        public void menuImportarTodasEmbalagens_Click(bool result)
        {
            try
            {
                if (!result)
                {
                    return;
                }

                ImportarEmbalagensParaBalanco(false);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Confirmed fiscal variant: rebuilds the items from current stock, taking each counted
        /// quantity from the fiscal stock column.
        /// </summary>
        [DirectMethod(ShowMask = true, Namespace = "PelnoDex.Web.Operacoes.Estoque")]
        public void menuImportarTodasEmbalagensContabilizadoEstoqueFiscal_Click(bool result)
        {
            try
            {
                if (!result)
                {
                    return;
                }

                ImportarEmbalagensParaBalanco(true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Replaces all items of the count with one item per row of the stock query at the count's
        /// date. The flag chooses the counted quantity: EstoqueFiscalAtual when true, zero when
        /// false. Deleting and inserting share one transaction, so a failed import restores the
        /// earlier items.
        /// </summary>
        private void ImportarEmbalagensParaBalanco(bool isContabilizarEstoqueFiscal)
        {
            UsuarioVO usuarioLogado = PageUtils.GetUsuarioLogado(Page);

            if (!PreferenciaUsuarioEstoqueBusiness.IsSupervisorBalanco(PageUtils.GetEmpresaLogada(Page), usuarioLogado))
            {
                throw new Exception("Usuário sem permissão de supervisor de balanço.");
            }

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    EstoqueBalancoVO estoqueBalanco = new EstoqueBalancoVO();
                    estoqueBalanco.SetPrimaryKey(EncryptUtils.Decrypt(Request["BalancoPrimaryKey"]));
                    estoqueBalanco = estoqueBalanco.FillEntity(em, ExpressionList.New(
                        () => estoqueBalanco.Empresa.Id,
                        () => estoqueBalanco.Data)
                    );

                    EstoqueBalancoItemVO balancoEstoqueItem = new EstoqueBalancoItemVO();

                    // The existing items are removed first. That is why the confirmation dialogs
                    // warn that all current launches are deleted.
                    em.Delete(balancoEstoqueItem, DetachedCriteria.New(() => balancoEstoqueItem.EstoqueBalanco.Id == estoqueBalanco.Id,
                                                                       () => balancoEstoqueItem.EstoqueBalanco.Empresa.Id == estoqueBalanco.Empresa.Id)
                    );

                    // QueryEstoque is filled with the count date formatted as yyyy.MM.dd and an
                    // empty extra filter, so every package is included. The company restriction is
                    // appended after the formatted query.
                    string sql = String.Format(EstoqueBusiness.QueryEstoque, estoqueBalanco.Data.FormatDate("yyyy.MM.dd"), "") +
                                 string.Format("AND QF.cEmpresa = {0:0}", estoqueBalanco.Empresa.Id);

                    DataTable dtb = em.GetDataTable(sql);
                    // Every row becomes a new item. Only the package id is set on the referenced
                    // package, and EstoqueAtual comes from the query as of the count date.
                    foreach (DataRow dr in dtb.Rows)
                    {
                        balancoEstoqueItem = new EstoqueBalancoItemVO();
                        balancoEstoqueItem.EstoqueBalanco = estoqueBalanco;
                        balancoEstoqueItem.Usuario = usuarioLogado;
                        balancoEstoqueItem.DataHora = DateTime.Now;
                        balancoEstoqueItem.ProdutoEmbalagem = new ProdutoEmbalagemVO();
                        balancoEstoqueItem.ProdutoEmbalagem.SetEntityId(dr["cProdutoEmbalagem"].ToInteger());
                        balancoEstoqueItem.EstoqueAtual = dr["EstoqueAtual"].ToDecimal();

                        if(isContabilizarEstoqueFiscal)
                        {
                            balancoEstoqueItem.EstoqueContabilizado = dr["EstoqueFiscalAtual"].ToDecimal();
                        }
                        else
                        {
                            balancoEstoqueItem.EstoqueContabilizado = 0;
                        }

                        em.Save(balancoEstoqueItem);
                    }

                    em.CommitTransaction();
                    // The grid is reloaded only after the commit, so it shows the imported rows.
                    this.consulta.GridPanel.Reload();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }

            // Runs after the entity manager has been disposed. An exception before this point
            // skips it and reaches the caller's error display.
            CalcularTotal();
        }

        /// <summary>
        /// Wires the grid, the search fields and the button handlers on every request, because
        /// server-side event subscriptions do not survive between requests. Loading the header data
        /// and attaching client-only script happens only on the first load.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            try
            {
                base.Page_Load(sender, e);

                // The grid receives the outer master page: the master of this page's own master.
                consulta.Master = (MasterPage)Master.Master;
                consulta.GridPanel.HiddenPreFilters = hiddenPreFilters;
                consulta.PrepareGrid += ConsultaFrmLoad;
                consulta.PrepareGridFilters += consulta_PrepareGridFilters;

                ProdutoEmbalagemVO produtoEmbalgem = new ProdutoEmbalagemVO();
                // The package search field finds a package by Id or Ean and shows its description
                // next to it. After a search, btnProdutoSearchComplete is clicked and the search
                // completion handler runs.
                txtProdutoEmbalagem.SetDataColumn(() => produtoEmbalgem, null);
                txtProdutoEmbalagem.UniqueKeyExpressionList = ExpressionList.NewList(() => produtoEmbalgem.Id, () => produtoEmbalgem.Ean);
                txtProdutoEmbalagem.ExpressionList = ExpressionList.New(() => produtoEmbalgem.Id, () => produtoEmbalgem.Descricao);
                txtProdutoEmbalagem.DefaultTextControl = txtProdutoEmbalagemDescricao;
                txtProdutoEmbalagem.ConsultaUrl = "~/Cadastros/Produto/Consultas/FrmConsulta_ProdutoEmbalagem.aspx";
                txtProdutoEmbalagem.Template = RepositoryUtils.Template.ProdutoEmbalagemConsultaMarca;
                txtProdutoEmbalagem.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtProdutoEmbalagem.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                txtProdutoEmbalagem.BtnAfterSearch = btnProdutoSearchComplete;
                txtProdutoEmbalagem.SearchComplete += TxtProdutoEmbalagemSearchComplete;
                btnProdutoSearchComplete.DirectClick += btnProdutoSearchCompleteClick;


                // UTILIZA REFERENCIA
                EmpresaVO empresaLogada = PageUtils.GetEmpresaLogada(Page);
                bool utilizaReferencia = PreferenciaEmpresaEstoqueBusiness.IsUtilizaReferenciaBusca(empresaLogada);
                if (utilizaReferencia)
                {
                    txtProdutoEmbalagem.AlterCriteriaGeneric += ProdutoBusiness.Produto_CriteriaAddReferencia;
                }

                // These fields are the import window's product filters. Each is bound to a product
                // property and opens its own lookup page. GetImportacaoWhere reads them.
                ProdutoVO produto = new ProdutoVO();
                txtNCM.SetDataColumn(() => produto.NCM, null);
                txtNCM.DefaultTextControl = txtNCMDescricao;
                txtNCM.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_NCM.aspx";
                txtNCM.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtNCM.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                txtMarca.SetDataColumn(() => produto.Marca, null);
                txtMarca.DefaultTextControl = txtMarcaDescricao;
                txtMarca.ConsultaUrl = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoMarca.aspx";
                txtMarca.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtMarca.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                txtGrupo.SetDataColumn(() => produto.Grupo, null);
                txtGrupo.DefaultTextControl = txtGrupoDescricao;
                txtGrupo.ConsultaUrl = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoGrupo.aspx";
                txtGrupo.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtGrupo.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                txtSubGrupo.SetDataColumn(() => produto.SubGrupo, null);
                txtSubGrupo.DefaultTextControl = txtSubGrupoDescricao;
                txtSubGrupo.ConsultaUrl = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoSubGrupo.aspx";
                txtSubGrupo.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtSubGrupo.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                txtSecao.SetDataColumn(() => produto.Secao, null);
                txtSecao.DefaultTextControl = txtSecaoDedscricao;
                txtSecao.ConsultaUrl = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoSecao.aspx";
                txtSecao.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtSecao.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                txtFamilia.SetDataColumn(() => produto.Familia, null);
                txtFamilia.DefaultTextControl = txtFamiliaDescricao;
                txtFamilia.ConsultaUrl = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoFamilia.aspx";
                txtFamilia.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtFamilia.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                txtLinha.SetDataColumn(() => produto.Linha, null);
                txtLinha.DefaultTextControl = txtDescLinha;
                txtLinha.ConsultaUrl = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoLinha.aspx";
                txtLinha.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtLinha.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;


                // Keyboard flow: after a package is chosen, focus moves to the confirm button. In
                // the import window, the last filter moves focus to the import button.
                txtProdutoEmbalagem.NextComponentFocus = btnConfirmarItem;
                btnConfirmarItem.DirectClick += btnConfirmarItem_Click;

                btnConfirmarImportar.DirectClick += btnCorfirmarImportar_Click;
                txtLinha.SetNextFocusComponent(btnConfirmarImportar);

                if (!IsPostBack)
                {
                    // Only supervisors get the count's observation, date and totals. Everyone else
                    // has the information panel hidden.
                    if (PreferenciaUsuarioEstoqueBusiness.IsSupervisorBalanco(PageUtils.GetEmpresaLogada(Page), PageUtils.GetUsuarioLogado(Page)))
                    {
                        EstoqueBalancoVO estoqueBalanco = new EstoqueBalancoVO();
                        estoqueBalanco = EntityUtils.FillEntity(estoqueBalanco, EncryptUtils.Decrypt(Request["BalancoPrimaryKey"]), ExpressionList.New(
                             () => estoqueBalanco.Observacao,
                             () => estoqueBalanco.Data)
                        );

                        txtObservacao.SetTextValue(estoqueBalanco.Observacao);
                        txtDataPrevisao.SetTextValue(estoqueBalanco.Data);


                        CalcularTotal();
                    }
                    else
                    {
                        panelInformacoes.Hidden = true;
                    }

                    // In "Detalhar" mode the grid is read-only: the whole Ações menu is hidden.
                    if (Request["TipoOperacao"] != null && Request["TipoOperacao"] == "Detalhar")
                    {
                        consulta.MenuAcoes.Visible = false;
                    }

                    // These are client-side script handlers rendered with the page. They are added
                    // only on the first load, since postbacks do not re-render them.
                    btnCancelarItem.Listeners.Click.Handler += ExtHelper.Hide(windowBalancoItem);
                    btnCancelarImportar.Listeners.Click.Handler += ExtHelper.Hide(windowBalancoImportar);
                    btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Runs when the search field clicks its after-search button. It re-reads the chosen
        /// package and passes it to the search completion handler.
        /// </summary>
        private void btnProdutoSearchCompleteClick(object sender, DirectEventArgs e)
        {
            ProdutoEmbalagemVO produtoEmbalgem = new ProdutoEmbalagemVO();
            this.TxtProdutoEmbalagemSearchComplete(txtProdutoEmbalagem.GetEntity<ProdutoEmbalagemVO>(ExpressionList.New(
                () => produtoEmbalgem.Id)
            ));
        }

        /// <summary>
        /// The obj argument is not read. In scanner mode the item is confirmed immediately;
        /// otherwise focus goes to the confirm button for a manual confirmation. Errors are shown
        /// as notifications.
        /// </summary>
        private void TxtProdutoEmbalagemSearchComplete(IEntity obj)
        {
            try
            {
                if (chkLeitor.Checked)
                {
                    this.btnConfirmarItem_Click(btnConfirmarItem, null);
                }
                else
                {
                    btnConfirmarItem.Focus();
                }

            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Saves the typed count for the chosen package. The quantity is converted to base units
        /// and stored on the item of the product's taxable package (ProdutoEmbalagemTributavel),
        /// whatever package was scanned. One item per taxable package therefore collects the counts
        /// of all its packages.
        /// </summary>
        private void btnConfirmarItem_Click(object sender, DirectEventArgs e)
        {
            try
            {
                UsuarioVO usuarioLogado = PageUtils.GetUsuarioLogado(Page);
                ProdutoEmbalagemVO produtoEmbalgem = new ProdutoEmbalagemVO();
                ProdutoEmbalagemVO embalagemProduto = txtProdutoEmbalagem.GetEntity<ProdutoEmbalagemVO>(ExpressionList.New(
                    () => produtoEmbalgem.Produto.Id,
                    () => produtoEmbalgem.Produto.ProdutoEmbalagemTributavel.Id,
                    () => produtoEmbalgem.QtdeEmbalagem)
                );

                if (embalagemProduto == null)
                {
                    txtProdutoEmbalagem.Focus();
                    throw new Exception("Insira uma embalagem.");
                }

                decimal estoqueContabilizado = txtEstoqueContabilizado.GetDecimalValue();
                // Zero is accepted, so a package can be recorded as counted with no stock.
                // Negative values are rejected with focus on the quantity field.
                if (estoqueContabilizado < 0)
                {
                    txtEstoqueContabilizado.Focus();
                    throw new Exception("Estoque Contabilizado deve ser maior ou igual à zero.");
                }

                EstoqueBalancoVO estoqueBalanco = new EstoqueBalancoVO();
                estoqueBalanco.SetPrimaryKey(EncryptUtils.Decrypt(Request["BalancoPrimaryKey"]));
                estoqueBalanco = estoqueBalanco.FillEntity(ExpressionList.New(
                    () => estoqueBalanco.Empresa.Id,
                    () => estoqueBalanco.Data)
                );

                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        em.BeginTransaction();

                        // The stock query is narrowed to the chosen product and the count's
                        // company, as of the count date.
                        string sql = String.Format(EstoqueBusiness.QueryEstoque, estoqueBalanco.Data.FormatDate("yyyy.MM.dd"), string.Format(" AND P.cProduto = {0:0}", embalagemProduto.Produto.Id)) +
                                     string.Format(" AND QF.cEmpresa = {0:0}", estoqueBalanco.Empresa.Id);

                        DataTable dtb = em.GetDataTable(sql);

                        // Only the first row is read. If the query returns no rows, the indexer
                        // throws, the transaction is rolled back, and the error is shown as a
                        // notification.
                        DataRow dr = dtb.Rows[0];

                        decimal estoqueAtual = dr["EstoqueAtual"].ToDecimal();

                        EstoqueBalancoItemVO balancoEstoqueItem = new EstoqueBalancoItemVO();
                        // Looks for this count's existing item for the taxable package. If there
                        // is none, a new item is used instead.
                        balancoEstoqueItem = em.GetEntityByCriteria<EstoqueBalancoItemVO>(balancoEstoqueItem, ExpressionList.New(
                            () => balancoEstoqueItem.ProdutoEmbalagem.Id,
                            () => balancoEstoqueItem.EstoqueContabilizado)
                        , DetachedCriteria.New(() => balancoEstoqueItem.EstoqueBalanco.Id == estoqueBalanco.Id,
                                               () => balancoEstoqueItem.EstoqueBalanco.Empresa.Id == estoqueBalanco.Empresa.Id,
                                               () => balancoEstoqueItem.ProdutoEmbalagem.Id == embalagemProduto.Produto.ProdutoEmbalagemTributavel.Id)
                                  ) ?? new EstoqueBalancoItemVO();

                        balancoEstoqueItem.EstoqueBalanco = estoqueBalanco;
                        balancoEstoqueItem.Usuario = usuarioLogado;
                        balancoEstoqueItem.DataHora = DateTime.Now;
                        // The package is set to the taxable one even when the item already
                        // existed, and EstoqueAtual is refreshed from the query on every save.
                        balancoEstoqueItem.ProdutoEmbalagem = embalagemProduto.Produto.ProdutoEmbalagemTributavel;
                        balancoEstoqueItem.EstoqueAtual = estoqueAtual;

                        // Launch adds and edit replaces. For example, with 10 already counted and
                        // 2 typed for a package of 6, launching stores 10 + 12 = 22, while editing
                        // stores 12.
                        if (hiddenOperacao.StatelessValue.ToString() != "editando")
                        {
                            balancoEstoqueItem.EstoqueContabilizado += estoqueContabilizado * embalagemProduto.QtdeEmbalagem;
                        }
                        else
                        {
                            balancoEstoqueItem.EstoqueContabilizado = estoqueContabilizado * embalagemProduto.QtdeEmbalagem;
                        }

                        em.Save(balancoEstoqueItem);

                        em.CommitTransaction();

                        consulta.ReloadGrid();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }

                // Only supervisors see the totals panel, so only they have the totals
                // recalculated.
                if (PreferenciaUsuarioEstoqueBusiness.IsSupervisorBalanco(PageUtils.GetEmpresaLogada(Page), usuarioLogado))
                {
                    CalcularTotal();
                }

                // In scanner launch mode the window stays open. The fields are reset and focus is
                // set after a 1000 ms client timeout. Edits and manual launches close the window
                // and reload the grid.
                if (chkLeitor.Checked && hiddenOperacao.StatelessValue.ToString() != "editando")
                {
                    txtProdutoEmbalagem.Clear();
                    txtProdutoEmbalagemDescricao.Clear();
                    txtEstoqueContabilizado.SetTextValue(1);

                    if (chkManterFocoEstoque.Checked)
                    {
                        ControlUtils.Call(ExtHelper.SetTimeout(ExtHelper.SetFocus(txtEstoqueContabilizado), 1000));
                    }
                    else
                    {
                        ControlUtils.Call(ExtHelper.SetTimeout(ExtHelper.SetFocus(txtProdutoEmbalagem), 1000));
                    }
                }
                else
                {
                    windowBalancoItem.Hide();
                    consulta.ReloadGrid();
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }


        /// <summary>
        /// Imports items only for packages that match the optional filters of the import window.
        /// Unlike the full import, it keeps the existing items. Errors are rolled back and shown as
        /// notifications instead of being rethrown.
        /// </summary>
        private void btnCorfirmarImportar_Click(object sender, DirectEventArgs e)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    UsuarioVO usuarioLogado = PageUtils.GetUsuarioLogado(Page);


                    EstoqueBalancoVO estoqueBalanco = new EstoqueBalancoVO();
                    estoqueBalanco.SetPrimaryKey(EncryptUtils.Decrypt(Request["BalancoPrimaryKey"]));
                    estoqueBalanco = estoqueBalanco.FillEntity(em, ExpressionList.New(
                        () => estoqueBalanco.Empresa.Id,
                        () => estoqueBalanco.Data)
                    );

                    string sql = String.Format(EstoqueBusiness.QueryEstoque, estoqueBalanco.Data.FormatDate("yyyy.MM.dd"), GetImportacaoWhere()) +
                                string.Format("AND QF.cEmpresa = {0:0}", estoqueBalanco.Empresa.Id);

                    DataTable dtb = em.GetDataTable(sql);
                    // The set holds the package ids already present in this count. Each query row
                    // is checked against it to decide between skipping and overwriting.
                    HashSet<double> estoqueBalancoItemHashSet = GetEstoqueBalancoItemList(em, estoqueBalanco);

                    foreach (DataRow dr in dtb.Rows)
                    {
                        EstoqueBalancoItemVO balancoEstoqueItem = new EstoqueBalancoItemVO();

                        if (estoqueBalancoItemHashSet.Contains(dr["cProdutoEmbalagem"].ToDouble()))
                        {
                            if (chkImportarSobrescrever.Checked)
                            {
                                // In overwrite mode the fresh item is marked as loaded before
                                // saving, instead of being skipped. Its counted quantity is still
                                // reset to zero below.
                                balancoEstoqueItem.MakeLoaded();
                            }
                            else
                            {
                                continue;
                            }
                        }

                        balancoEstoqueItem.EstoqueBalanco = estoqueBalanco;
                        balancoEstoqueItem.Usuario = usuarioLogado;
                        balancoEstoqueItem.DataHora = DateTime.Now;
                        balancoEstoqueItem.ProdutoEmbalagem = new ProdutoEmbalagemVO();
                        balancoEstoqueItem.ProdutoEmbalagem.SetEntityId(dr["cProdutoEmbalagem"].ToInteger());
                        balancoEstoqueItem.EstoqueAtual = dr["EstoqueAtual"].ToDecimal();
                        balancoEstoqueItem.EstoqueContabilizado = 0;

                        em.Save(balancoEstoqueItem);
                    }

                    em.CommitTransaction();
                    this.consulta.GridPanel.Reload();

                    CalcularTotal();

                    ControlUtils.Call(ExtHelper.Hide(windowBalancoImportar));
                }
                catch (Exception ex)
                {
                    em.RollbackTransaction();
                    ControlUtils.ShowNotificationError(ex);
                }
            }
        }

        /// <summary>
        /// Builds the extra filter placed into QueryEstoque: one line per filled lookup, each
        /// starting with AND. For example, brand 5 and group 3 give "AND P.cProdutoMarca = 5" and
        /// "AND P.cProdutoGrupo = 3" on separate lines. With no filters the result is empty and
        /// every package is imported.
        /// </summary>
        private string GetImportacaoWhere()
        {
            StringBuilder aux = new StringBuilder();

            EfdNcmVO efdNcm = new EfdNcmVO();
            efdNcm = txtNCM.GetEntity<EfdNcmVO>(ExpressionList.New(
                () => efdNcm.Id)
            );
            if (efdNcm != null)
            {
                aux.AppendLine("AND P.cNCM = " + efdNcm.Id);
            }

            ProdutoMarcaVO produtoMarca = new ProdutoMarcaVO();
            produtoMarca = txtMarca.GetEntity<ProdutoMarcaVO>(ExpressionList.New(
                () => produtoMarca.Id)
            );
            if (produtoMarca != null)
            {
                aux.AppendLine(string.Format("AND P.cProdutoMarca = {0}", produtoMarca.Id));
            }

            ProdutoGrupoVO produtoGrupo = new ProdutoGrupoVO();
            produtoGrupo = txtGrupo.GetEntity<ProdutoGrupoVO>(ExpressionList.New(
                () => produtoGrupo.Id)
            );
            if (produtoGrupo != null)
            {
                aux.AppendLine(string.Format("AND P.cProdutoGrupo = {0}", produtoGrupo.Id));
            }

            ProdutoSubGrupoVO ProdutoSubGrupoVO = new ProdutoSubGrupoVO();
            ProdutoSubGrupoVO = txtSubGrupo.GetEntity<ProdutoSubGrupoVO>(ExpressionList.New(
                () => ProdutoSubGrupoVO.Id)
            );
            if (ProdutoSubGrupoVO != null)
            {
                aux.AppendLine(string.Format("AND P.cProdutoSubgrupo = {0}", ProdutoSubGrupoVO.Id));
            }

            ProdutoSecaoVO produtoSecao = new ProdutoSecaoVO();
            produtoSecao = txtSecao.GetEntity<ProdutoSecaoVO>(ExpressionList.New(
                () => produtoSecao.Id)
            );
            if (produtoSecao != null)
            {
                aux.AppendLine(string.Format("AND P.cProdutoSecao = {0}", produtoSecao.Id));
            }

            ProdutoFamiliaVO produtoFamilia = new ProdutoFamiliaVO();
            produtoFamilia = txtFamilia.GetEntity<ProdutoFamiliaVO>(ExpressionList.New(
                () => produtoFamilia.Id)
            );
            if (produtoFamilia != null)
            {
                aux.AppendLine(string.Format("AND P.cProdutoFamilia = {0}", produtoFamilia.Id));
            }

            ProdutoLinhaVO produtoLinha = new ProdutoLinhaVO();
            produtoLinha = txtLinha.GetEntity<ProdutoLinhaVO>(ExpressionList.New(
                () => produtoLinha.Id)
            );

            if (produtoLinha != null)
            {
                aux.AppendLine(string.Format("AND P.cProdutoLinha = {0}", produtoLinha.Id));
            }

            // Each clause ends with a line break from AppendLine, which keeps consecutive clauses
            // apart in the final SQL.
            return aux.ToString();
        }

        /// <summary>
        /// Returns the distinct package ids that already have an item in the given count, filtered
        /// by count id and company. The ids are read as doubles, so callers must compare them as
        /// doubles.
        /// </summary>
        public static HashSet<double> GetEstoqueBalancoItemList(IEntityManager em, EstoqueBalancoVO estoqueBalanco)
        {
            EstoqueBalancoItemVO balancoEstoqueItem = new EstoqueBalancoItemVO();

            DBSelectQuery selectQuery = DBQuery.Select()
                .Field(DBField.Field(() => balancoEstoqueItem.ProdutoEmbalagem.Id, balancoEstoqueItem.TableAttribute.Name))
                .From(balancoEstoqueItem)
                .WhereField(balancoEstoqueItem.TableAttribute.Name, () => balancoEstoqueItem.EstoqueBalanco.Id, Compare.Equal, DBConst.Int32(estoqueBalanco.Id))
                .AndWhere(balancoEstoqueItem.TableAttribute.Name, () => balancoEstoqueItem.EstoqueBalanco.Empresa.Id, Compare.Equal, DBConst.Int32(estoqueBalanco.Empresa.Id));

            // The query is rendered to SQL with the entity manager's database builder and run on
            // that same manager, so it sees rows written in the caller's open transaction.
            string sql = selectQuery.ToSQLString(em.DatabaseSqlBuilder(), false);
            DataTable dtbBalancoEstoqueItem = DataUtils.ExecuteSelectStatement(em, sql);

            HashSet<double> aux = new HashSet<double>();
            foreach (DataRow drBalanco in dtbBalancoEstoqueItem.Rows)
            {
                // Repeated package ids collapse into one entry.
                HashSetUtils.AddUnique(aux, drBalanco["cProdutoEmbalagem"].ToDouble());
            }

            return aux;
        }

        /// <summary>
        /// Fills the three total labels for the count identified by the request key. The difference
        /// is launched total minus current total.
        /// </summary>
        private void CalcularTotal()
        {
            EstoqueBalancoVO estoqueBalanco = new EstoqueBalancoVO();
            estoqueBalanco.SetPrimaryKey(EncryptUtils.Decrypt(Request["BalancoPrimaryKey"]));

            decimal totalLancamento = EstoqueBusiness.GetTotalEstoqueLancado(estoqueBalanco);
            // The format gives at least two and at most four decimals. For example, 3 becomes
            // "3.00" and 3.14159 becomes "3.1416".
            lblTotalLancado.Text = totalLancamento.ToString("0.00##");

            decimal totalEstoqueAtual = EstoqueBusiness.GetTotalEstoqueAtual(estoqueBalanco);
            lblTotalAtual.Text = totalEstoqueAtual.ToString("0.00##");

            // For example, 95.5 launched against 100 current shows "-4.50".
            lblTotalDiferenca.Text = (totalLancamento - totalEstoqueAtual).ToString("0.00##");

            // A negative difference, meaning less counted than current stock, switches the
            // difference label to a different CSS class.
            if (totalLancamento - totalEstoqueAtual < 0)
            {
                lblTotalDiferenca.Cls = "css-class-TextRed35pxBold";
            }
        }

        #endregion Events

        #region Method


        /// <summary>
        /// Sets up the grid filters over the item view. The two pre-filters on count id and company
        /// limit the grid to this count. The other filters let the user search by package, product,
        /// description, EAN or reference.
        /// </summary>
        private void consulta_PrepareGridFilters()
        {
            EstoqueBalancoItemVW estoqueBalancoItem = new EstoqueBalancoItemVW();
            EstoqueBalancoVO estoqueBalanco = new EstoqueBalancoVO();
            estoqueBalanco.SetPrimaryKey(EncryptUtils.Decrypt(Request["BalancoPrimaryKey"]));
            consulta.GridPanel.InitFilters(estoqueBalancoItem);
            consulta.GridPanel.AddPreFilter(() => estoqueBalancoItem.EstoqueBalanco.Id, estoqueBalanco.Id, true);
            consulta.GridPanel.AddPreFilter(() => estoqueBalancoItem.EstoqueBalanco.Empresa.Id, estoqueBalanco.Empresa.Id, true);
            consulta.GridPanel.AddFilter(() => estoqueBalancoItem.ProdutoEmbalagem.Id, "Embalagem", true);
            consulta.GridPanel.AddFilter(() => estoqueBalancoItem.ProdutoEmbalagem.Produto.Id, "Produto", true);
            consulta.GridPanel.AddFilter(() => estoqueBalancoItem.ProdutoEmbalagem.Descricao, "Descrição", true);
            consulta.GridPanel.AddFilter(() => estoqueBalancoItem.ProdutoEmbalagem.Ean, "EAN", true);
            consulta.GridPanel.AddFilter(() => estoqueBalancoItem.ProdutoEmbalagem.Referencia, "Referência", true);
        }

        /// <summary>
        /// Configures the grid over the item view, ordered by package id. The grid loads
        /// automatically. Current stock and difference columns appear only for supervisors, so
        /// other users see only what they counted.
        /// </summary>
        private void ConsultaFrmLoad(ConsultaEventArgs args)
        {
            EstoqueBalancoItemVW estoqueBalancoItem = new EstoqueBalancoItemVW();

            args.GridPanel.SearchConfig.Title = "Itens de Balanço de Estoque";
            args.GridPanel.SearchConfig.EntityInstance = estoqueBalancoItem;
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => estoqueBalancoItem.ProdutoEmbalagem.Id);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => estoqueBalancoItem.EstoqueBalanco.Id, new ColumnMetaData { Sortable = true, Header = "Balanço", Width = 100, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => estoqueBalancoItem.DataHora, new ColumnMetaData { Sortable = true, Header = "Data/Hora", Width = 120, Renderer = new DateTimeRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => estoqueBalancoItem.ProdutoEmbalagem.Id, new ColumnMetaData { Sortable = true, Header = "Embalagem", Width = 100, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => estoqueBalancoItem.ProdutoEmbalagem.Produto.Id, new ColumnMetaData { Sortable = true, Header = "Produto", Width = 100, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => estoqueBalancoItem.ProdutoEmbalagemPreferencia.Localizacao, new ColumnMetaData { Sortable = true, Header = "Localização", Width = 150, Renderer = new TextRenderer() });
            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => estoqueBalancoItem.ProdutoEmbalagem.Referencia, new ColumnMetaData { Header = "Ref.", Width = 150, CustomConfig = new List<ConfigItem> { new ConfigItem("tooltipService", "AtendimentoProdutoReferencia", ParameterMode.Value) } });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => estoqueBalancoItem.ProdutoEmbalagem.Descricao, new ColumnMetaData { Header = "Descrição", Width = 300, Renderer = new TextRenderer() });

            if (PreferenciaUsuarioEstoqueBusiness.IsSupervisorBalanco(PageUtils.GetEmpresaLogada(Page), PageUtils.GetUsuarioLogado(Page)))
            {
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => estoqueBalancoItem.EstoqueAtual, new ColumnMetaData { Sortable = true, Header = "Estoque Atual", Width = 150, Renderer = new DecimalFlexRenderer() });
            }

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => estoqueBalancoItem.EstoqueContabilizado, new ColumnMetaData { Sortable = true, Header = "Estoque Contabilizado", Width = 150, Renderer = new DecimalFlexRenderer() });

            if (PreferenciaUsuarioEstoqueBusiness.IsSupervisorBalanco(PageUtils.GetEmpresaLogada(Page), PageUtils.GetUsuarioLogado(Page)))
            {
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => estoqueBalancoItem.EstoqueDiferenca, new ColumnMetaData { Sortable = true, Header = "Estoque Diferença", Width = 150, Renderer = new DecimalFlexRenderer() });
            }

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => estoqueBalancoItem.Usuario.Login, new ColumnMetaData { Width = 300, Header = "Usuário", Renderer = new TextRenderer() });

            // The grid title is also used as the page title.
            Master.Title = args.GridPanel.SearchConfig.Title;
        }

        /// <summary>
        /// Refreshes the grid data, keeping the current sort, selects the given item's row, and
        /// then pushes that item's EstoqueContabilizado into row 0 of the grid.
        /// </summary>
        private void ReloadGrid(EstoqueBalancoItemVO estoqueBalancoItem)
        {
            consulta.GridPanel.RefreshData(-1, -1, 
                                    consulta.GridPanel.StorePrimary.SortInfo.Direction, 
                                    consulta.GridPanel.StorePrimary.SortInfo.Field, new StoreRefreshDataEventArgs());
            consulta.GridPanel.RowSelecionModel.SelectById(estoqueBalancoItem.PrimaryKey);
            consulta.GridPanel.PrepareDataControls();

            UcGridPanel.UpdateRangeGrid(consulta.GridPanel
                                              , UcGridPanel.GetJsonDataStrict(consulta.GridPanel.SearchConfig, new[] { estoqueBalancoItem }.ToList(), ExpressionProcessor.GetAccessPaths(ExpressionList.NewArray(() => estoqueBalancoItem.EstoqueContabilizado)))
                                              , 0
            );

        }

        /// <summary>
        /// Used in movement descriptions. A missing package or description becomes an empty string,
        /// which is then passed to StrMax with 60.
        /// </summary>
        internal static string GetDescricaoEmbalagemResumida(EstoqueBalancoItemVO estoqueBalancoItem)
        {
            string descricao = estoqueBalancoItem.ProdutoEmbalagem?.Descricao ?? string.Empty;
            return StringUtils.StrMax(descricao, 60);
        }

        #endregion Method


        #region Properties

        /// <summary>
        /// The page's master, cast to WMGenericDefault. Page_Load passes that master's own Master
        /// to the grid, and ConsultaFrmLoad sets its title.
        /// </summary>
        public WMGenericDefault Master
        {
            get
            {
                return (WMGenericDefault)Page.Master;
            }
        }

        #endregion Properties
    }
}
