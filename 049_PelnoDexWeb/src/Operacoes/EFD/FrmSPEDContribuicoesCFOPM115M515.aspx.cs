/*
 * Lists, adds and deletes pairings of a company with a CFOP, each stored as a
 * SPEDContribuicoesCFOPM115M515VO. OnInit adds the Incluir and Excluir menu items to the consulta
 * grid. Page_Load wires the two search fields, the grid callbacks and the window buttons. Incluir
 * opens windowCfop with the logged-in company preselected, and its confirm button saves the pair
 * unless it already exists. Excluir deletes the selected grid row. Both write paths open their own
 * entity manager, roll back on any exception and rethrow it to an outer handler that shows a
 * message.
 */
using System;
using System.Collections.Generic;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data;

namespace PelnoDex.Web.Operacoes.EFD
{
    public partial class FrmSPEDContribuicoesCFOPM115M515 : WPGenerica
    {
        protected override void OnInit( EventArgs e )
        {
            base.OnInit( e );

            PMenuItem menuIncluir = new PMenuItem();
            menuIncluir.ID = "menuIncluir";
            menuIncluir.Text = "Incluir";
            menuIncluir.IconCls = "css-class-btnIncluir";
            menuIncluir.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler( menuIncluir_Click );
            consulta.AddMenuItemAcoes( menuIncluir );

            PMenuItem menuExcluir = new PMenuItem();
            menuExcluir.ID = "btnExcluir";
            menuExcluir.Text = "Excluir";
            menuExcluir.IconCls = "css-class-btnExcluir";
            menuExcluir.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler( menuExcluir_Click );
            // In Raw mode the parameter value is a script expression that runs on the client, so
            // the server receives the result of confirmar(...) rather than its text;
            // menuExcluir_Click reads this result as a boolean.
            menuExcluir.DirectEvents.Click.ExtraParams.Add( new Ext.Net.Parameter( "Confirmacao", string.Format( "confirmar('{0}')", "Deseja realmente excluir a previsão?" ), Ext.Net.ParameterMode.Raw ) );
            consulta.AddMenuItemAcoes( menuExcluir );
        }

        #region Events

        private void menuIncluir_Click( object sender, DirectEventArgs e )
        {
            try
            {
                // Clears the window first so values from an earlier inclusion do not carry over
                // into the new one.
                ControlUtils.LimpaTodosOsCamposNoContainer( windowCfop );
                EmpresaVO empresaVO = new EmpresaVO();
                // Loads only the Id and name of the logged-in company, just enough for txtEmpresa
                // to show it as the default choice.
                EmpresaVO emppresa = EntityUtils.GetEntityByCriteria( empresaVO, ExpressionList.New( () => empresaVO.Id, () => empresaVO.PessoaJuridica.Pessoa.NomeRazao ), DetachedCriteria.New( () => empresaVO.Id == PageUtils.GetEmpresaLogada( Page ).Id ) );
                txtEmpresa.SearchEntity( emppresa );
                windowCfop.Show();
            }
            catch ( Exception ex )
            {
                ControlUtils.ShowMessageBox( ex );
            }
        }//fim menuIncluir_Click

        private void menuExcluir_Click( object sender, DirectEventArgs e )
        {
            try
            {
                // Convert.ToBoolean accepts only "True" or "False" (any case); any other value
                // throws, and the outer catch shows that error in a message box.
                bool confirmar = Convert.ToBoolean( e.ExtraParams["Confirmacao"] );
                if( !confirmar )
                {
                    return;
                }
                else
                {
                    using ( IEntityManager em = EntityManagerHelper.CreateEntityManager( typeof( PelnoDexEntity ) ) )
                    {
                        try
                        {
                            em.BeginTransaction();
                            // The selection is read inside the transaction, so the missing-row
                            // exception passes through the inner catch, which rolls back before
                            // rethrowing.
                            SPEDContribuicoesCFOPM115M515VO vo = consulta.GridPanel.GetSelectedEntity<SPEDContribuicoesCFOPM115M515VO>();
                            if( vo == null )
                            {
                                throw new Exception( "É necessário selecionar uma linha do grid!" );
                            }
                            else
                            { 
                                em.Delete( vo );
                                em.CommitTransaction();
                            }
                        }
                        catch
                        {
                            em.RollbackTransaction();
                            throw;
                        }
                    }
                    // Reached only when the delete committed, because a rollback rethrows past
                    // this point.
                    consulta.GridPanel.Reload();
                    ControlUtils.ShowMessageBox( "Cfop excluido com sucesso.", null );
                }
            }
            catch( Exception ex )
            {
                ControlUtils.ShowMessageBox( ex );
            }
        }//fim menuExcluir_Click

        #endregion

        /// <summary>
        /// Handlers and column bindings are attached on every request, not only the first, because
        /// server-side delegate subscriptions are not kept between requests.
        /// </summary>
        protected override void Page_Load( object sender, EventArgs e )
        {
            base.Page_Load(sender, e);

            try
            {
                SPEDContribuicoesCFOPM115M515VO vo = new SPEDContribuicoesCFOPM115M515VO();

                this.txtCfop.SetDataColumn( () => vo.Cfop ); 
                // DefaultTextControl is the text box where the chosen CFOP's description is
                // displayed.
                this.txtCfop.DefaultTextControl = this.txtCfopDescricao;
                this.txtCfop.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CFOP.aspx";
                // Both search fields share the generic lookup handlers, which open the page given
                // in ConsultaUrl on a trigger click or a special key.
                this.txtCfop.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler( UserControlsExtension.TriggerFieldConsultaClick_Event );
                this.txtCfop.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler( UserControlsExtension.TriggerFieldConsultaSpecialKey_Event );

                txtEmpresa.SetDataColumn( () => vo.Empresa );
                txtEmpresa.DefaultTextControl = this.txtEmpresaDescricao;
                txtEmpresa.ConsultaUrl = "~/Cadastros/Empresa/FrmCad_Empresa.aspx";
                txtEmpresa.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler( UserControlsExtension.TriggerFieldConsultaClick_Event );
                txtEmpresa.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler( UserControlsExtension.TriggerFieldConsultaSpecialKey_Event );
                
                // Uses the master of the typed master page, one level up from the Master property
                // declared below.
                consulta.Master = this.Master.Master;
                consulta.PrepareGrid += new PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler( ConsultaFrmLoad );
                consulta.PrepareGridFilters += new Action( consulta_PrepareGridFilters );
                // Pre-filters for the grid are taken from the HiddenPreFilters field.
                consulta.GridPanel.HiddenPreFilters = this.HiddenPreFilters;

                this.btnConfirmarCfop.DirectClick += new ComponentDirectEvent.DirectEventHandler(BtnConfirmarCfopClick);
                this.btnCancelarCfop.DirectClick += new ComponentDirectEvent.DirectEventHandler(BtnCancelarCfopClick);

                // After a CFOP is chosen, focus moves to the confirm button so the entry can be
                // saved straight away.
                this.txtCfop.SetNextFocusComponent( btnConfirmarCfop );

                if( !Page.IsPostBack )
                {
                    // The client-side close script for Voltar is only attached on the first
                    // render.
                    this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
                }

            }
            catch ( Exception ex )
            {
                // A failure while wiring the page is reported as an application error rather than
                // a message box.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }//fim Page_Load

        private void BtnConfirmarCfopClick(object sender, DirectEventArgs e)
        {
            try
            {
                // Both lookups are checked before a transaction is opened, so a missing choice
                // never touches the database.
                EmpresaVO empresa = this.txtEmpresa.GetEntity<EmpresaVO>();
                if( empresa == null )
                {
                    throw new Exception( "Selecione uma Empresa." );
                }
                EfdCfopVO cfop = this.txtCfop.GetEntity<EfdCfopVO>();
                if( cfop == null )
                {
                    throw new Exception( "Selecione um CFOP." );
                }

                using ( IEntityManager em = EntityManagerHelper.CreateEntityManager( typeof( PelnoDexEntity ) ) )
                {
                    try
                    {
                        em.BeginTransaction();
                        SPEDContribuicoesCFOPM115M515VO SPEDContribuicoesCFOPM115M515 = new SPEDContribuicoesCFOPM115M515VO();
                        // Loads only the stored pairs that match both the chosen CFOP id and the
                        // chosen company id. For example, if company 3 already has CFOP 5102
                        // stored, the list holds one item, nothing is saved and "CFOP Já
                        // Inserido." is shown.
                        IList<SPEDContribuicoesCFOPM115M515VO> listCfopTela = em.GetAllList<SPEDContribuicoesCFOPM115M515VO>( SPEDContribuicoesCFOPM115M515, ExpressionList.New( () => SPEDContribuicoesCFOPM115M515.Cfop.Id, () => SPEDContribuicoesCFOPM115M515.Empresa.Id ), DetachedCriteria.New( () => SPEDContribuicoesCFOPM115M515.Cfop.Id == cfop.Id, () => SPEDContribuicoesCFOPM115M515.Empresa.Id == empresa.Id ) );
                        if( listCfopTela.Count == 0 )
                        {
                            SPEDContribuicoesCFOPM115M515 = new SPEDContribuicoesCFOPM115M515VO();
                            SPEDContribuicoesCFOPM115M515.Cfop = cfop;
                            SPEDContribuicoesCFOPM115M515.Empresa = empresa;
                            em.Save( SPEDContribuicoesCFOPM115M515 );
                        }
                        else
                        {
                            ControlUtils.ShowMessageBox( "CFOP Já Inserido.", null );
                        }
                        // The CFOP fields are cleared and the transaction is committed in both
                        // branches. txtEmpresa keeps its value, so several CFOPs can be added for
                        // the same company in a row.
                        this.txtCfop.Clear();
                        this.txtCfopDescricao.Clear();
                        em.CommitTransaction();
                        this.consulta.GridPanel.Reload();
                        this.txtEmpresa.Focus();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch(  Exception ex )
            {
                // Only ex.Message is shown here, while the other handlers pass the whole exception
                // to ShowMessageBox.
                ControlUtils.ShowMessageBox(ex.Message, null);
            }
        }

        private void BtnCancelarCfopClick(object sender, DirectEventArgs e)
        {
            // Cancel hides the window and then clears its fields, so the next Incluir starts
            // empty.
            this.windowCfop.Hide();
            ControlUtils.LimpaTodosOsCamposNoContainer(this.windowCfop);
        }

        void consulta_PrepareGridFilters()
        {
            SPEDContribuicoesCFOPM115M515VO vo = new SPEDContribuicoesCFOPM115M515VO();
            // Registers Empresa and Cfop as the grid's two filter fields on a fresh VO instance.
            consulta.GridPanel.InitFilters( vo, false, false, false );
            consulta.GridPanel.AddFilter( () => vo.Empresa, "Empresa", true, null, "Empresa", false, null, true, null, false, null );
            consulta.GridPanel.AddFilter( () => vo.Cfop, "Cfop", true, null , null, false, null, false, null, false, null );
        }

        private void ConsultaFrmLoad(ConsultaEventArgs args)
        {
            var vo = new SPEDContribuicoesCFOPM115M515VO();
            args.GridPanel.SearchConfig.Title = "Nota Fiscal de Água";
            args.GridPanel.SearchConfig.EntityInstance = vo;
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.HasPagination = false;
            // Rows are ordered by CFOP id, and with pagination off the store loads every matching
            // row at once.
            args.GridPanel.SearchConfig.Order = OrderBy.NewList( () => vo.Cfop.Id );

            // The grid shows the company id, the CFOP id and the CFOP description; the description
            // takes most of the width.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => vo.Empresa.Id, new ColumnMetaData() { Alignment = Alignment.Left, Sortable = true, Header = "Empresa", Width = 10, Renderer = new IntegerRenderer() } );
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => vo.Cfop.Id, new ColumnMetaData() { Alignment = Alignment.Left, Sortable = true, Header = "Código", Width = 10, Renderer = new IntegerRenderer() } );
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => vo.Cfop.Descricao, new ColumnMetaData() { Width = 90, Header = "Descrição", Renderer = new TextRenderer() });

            // The page title is copied from the grid's search title.
            Master.Title = args.GridPanel.SearchConfig.Title;
        }

        /// <summary>
        /// Hides the base Master property with a typed cast. The cast throws if the page is placed
        /// under a master of any other type.
        /// </summary>
        public new WMGenericDefault Master
        {
            get
            {
                return (WMGenericDefault)base.Master;
            }
        }
    }
}
