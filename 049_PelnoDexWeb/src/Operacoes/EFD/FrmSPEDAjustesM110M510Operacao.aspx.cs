/*
 * Runs a page that edits one adjustment header record and its list of detail items, saving both
 * through an entity manager inside transactions. Page_Load binds controls to entity properties and
 * wires every handler on each request. On the first request it either loads an existing header
 * from an encrypted query key or disables the item panel. The header key travels between requests
 * in hiddenM110M510PrimaryKey: BtnIniciarM115M515_Click saves a new header and stores its key, and
 * item saves, grid filters and the final confirm then reload the header from that key. Items are
 * created, edited, viewed and deleted through a popup window and the grid, whose selected row
 * supplies the item key kept in hiddenM115M515PrimaryKey.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Veltatec.Base.Utils;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Operacao.EFD;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Rendering;
using Ext.Net;
using PelnoDex.Web.Gui.Enumeradores;
using Newtonsoft.Json;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Enums.EFD;
using PelnoDex.Web.UI.Utils;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Framework.SqlCommand;
using System.Linq.Expressions;
using System.Data;

namespace PelnoDex.Web.Operacoes.EFD
{
	public partial class FrmSPEDAjustesM110M510Operacao : WPGenerica
    {
           /// <summary>
           /// Typed view of the page's master that hides the inherited Master property; the
           /// explicit cast throws if the page runs under a master of another type.
           /// </summary>
           public PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master
			{
				get { return (PelnoDex.Web.Gui.Master.Pages.WMGenericBase)this.Page.Master; }
			}
            /// <summary>
            /// Set only on the first request, from the decrypted OperacaoTipo query value; as a
            /// plain auto-property it starts at its default on every postback.
            /// </summary>
            private OperacaoTipoEnum OperacaoTipo { get; set; }

            /// <summary>
            /// Header entity for the current request only; the handlers rebuild it from
            /// hiddenM110M510PrimaryKey rather than relying on a value from an earlier request,
            /// because page properties start fresh on each postback.
            /// </summary>
            protected PelnoDex.Domain.Entities.Operacao.EFD.AjusteFiscalM110M510VO AjusteFiscalM110M510 { get; set; }
            protected override void Page_Load(object sender, EventArgs e)
            {
                base.Page_Load(sender, e);
                // The key arrives encrypted in the query string and is stored decrypted in the
                // hidden field, where every later handler reads it.
                if (this.Request.QueryString["PrimaryKey"] != null)
                {
                    this.hiddenM110M510PrimaryKey.StatelessValue = EncryptUtils.Decrypt(this.Request.QueryString["PrimaryKey"]);
                }

                // Any Detalhar value, even an empty one, switches to viewing. Item insert, edit
                // and delete are disabled, the header confirm and cancel are hidden, and only the
                // back button remains; its click closes the parent container.
                if (this.Request.QueryString["Detalhar"] != null)
                {
                    this.btnIncluirM115M515.Disabled = true;
                    this.btnEditarM115M515.Disabled = true;
                    this.btnExcluirM115M515.Disabled = true;
                    this.btnConfirmar.Hidden = true;
                    this.btnCancelar.Hidden = true;
                    this.btnVoltar.Hidden = false;

                    this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");
                }

                // Direct event handlers are attached on every request, postbacks included, because
                // server-side handlers must be registered again each time for the incoming event
                // to reach them.
                this.btnIniciarM115M515.DirectClick += new ComponentDirectEvent.DirectEventHandler(this.BtnIniciarM115M515_Click);
                // The instance appears only inside the lambdas that tell SetDataColumn which
                // header property each field maps to.
                var instance = new AjusteFiscalM110M510VO();
                txtCodigo.SetDataColumn(() => instance.Id);
                txtCodigoAjuste.SetDataColumn(() => instance.CodigoAjuste);
                txtNumeroDocumento.SetDataColumn(() => instance.NumeroDocumento);
                txtDescricaoAjuste.SetDataColumn(() => instance.DescricaoAjuste);
                txtData.SetDataColumn(() => instance.DataAjuste);

                //M115 e M515
                AjusteFiscalM115M515VO instancegr = new AjusteFiscalM115M515VO();
                // Same binding for the popup fields, against the item entity.
                txtBaseCalculo.SetDataColumn(() => instancegr.BaseCalculo);
                txtDescricaoOperacao.SetDataColumn(() => instancegr.DescricaoOperacao);
                txtInformacaoComplementar.SetDataColumn(() => instancegr.InformacaoComplementar);
                txtValorPis.SetDataColumn(() => instancegr.ValorPis);

                // The CST fields are search fields bound to a CST entity reference. Each shows its
                // description in the paired text box, opens the lookup page given by ConsultaUrl,
                // and uses the shared trigger-click and special-key handlers from
                // UserControlsExtension.
                this.txtCstPis.SetDataColumn(() => instancegr.CstPis);
                this.txtCstPis.DefaultTextControl = this.txtCstPisDescricao;
                txtCstPis.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_PIS.aspx";
                this.txtCstPis.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
                this.txtCstPis.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

                txtPorcentagemPis.SetDataColumn(() => instancegr.PorcentagemPis);
                txtValorCofins.SetDataColumn(() => instancegr.ValorCofins);

                this.txtCstCofins.SetDataColumn(() => instancegr.CstCofins);
                this.txtCstCofins.DefaultTextControl = this.txtCstCofinsDescricao;
                txtCstCofins.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_COFINS.aspx";
                this.txtCstCofins.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
                this.txtCstCofins.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

                txtCstCofins.SetDataColumn(() => instancegr.CstCofins);
                txtPorcentagemCofins.SetDataColumn(() => instancegr.PorcentagemCofins);

                // PrepareGrid supplies the grid's columns and search setup. PrepareGridFilters
                // adds the filters that limit rows to the current header. HiddenPreFilters hands
                // the grid the hidden field it uses for pre-filters.
                this.gridM115M515.PrepareGrid += new PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(GridM115M515sFrmLoad);
                this.gridM115M515.HiddenPreFilters = this.GridM115M515HiddenPreFilters;
                this.gridM115M515.PrepareGridFilters += new Action(GridM115M515SPrepareGridFilters);
                this.btnIncluirM115M515.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(this.BtnIncluirM115M515_Click);
                this.btnEditarM115M515.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(this.BtnEditarM115M515_Click);
                this.btnDetalharM115M515.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(this.BtnDetalharM115M515_Click);
                this.btnExcluirM115M515.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(this.BtnExcluirM115M515_Click);
                // In Raw mode the parameter is evaluated in the browser. The result of the client
                // confirmaExclusao function for this grid therefore reaches
                // BtnExcluirM115M515_Click as confirmaExclusao, and a value that converts to false
                // stops the delete there.
                this.btnExcluirM115M515.DirectEvents.Click.ExtraParams.Add(new Ext.Net.Parameter("confirmaExclusao", string.Format("confirmaExclusao('{0}')", this.gridM115M515.ClientID), ParameterMode.Raw));
                this.btnConfirmarM115M515.DirectClick += new ComponentDirectEvent.DirectEventHandler(BtnConfirmarM115M515Click);
                this.btnCancelarM115M515.DirectClick += new ComponentDirectEvent.DirectEventHandler(BtnCancelarM115M515Click);
                this.btnVoltarM115M515.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(BtnVoltarM115M515_Click);

                // The blur handlers recalculate the PIS and COFINS values when a rate field loses
                // focus.
                ComponentBlur();
                // Leaving the COFINS value field moves focus to the popup's confirm button.
                txtValorCofins.SetNextFocusComponent(this.btnConfirmarM115M515);

                // Setup that runs only on the first request: the initial focus and tab, loading or
                // disabling the item panel, and the read-only mode.
                if (!this.IsPostBack)
                {
                    rdReducao.Focus();
                    this.tabPanel.ActiveIndex = 0;
                    // Cancel closes the parent container; this handler is added only on the first
                    // request.
                    this.btnCancelar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");
                                 

                    // With a header key present the page edits an existing record, so the start
                    // button is disabled. Without a key the item panel stays disabled until
                    // BtnIniciarM115M515_Click saves a new header.
                    if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenM110M510PrimaryKey.StatelessValue)))
                    {
                        this.LoadNotaFiscal(FormaterUtils.FormatString(hiddenM110M510PrimaryKey.StatelessValue));
                        this.btnIniciarM115M515.Disabled = true;
                    }
                    else
                    {
                        this.EnablePanels(false);
                    }

                    if (this.Request.QueryString["OperacaoTipo"] != null)
                    {                      
                        // The operation type is encrypted like the key. Only Detalhar triggers
                        // BlockEdit, which locks the header fields; the plain Detalhar query flag
                        // above leaves those fields editable and hides the confirm button instead.
                        this.OperacaoTipo = EnumUtils.GetEnumByName<OperacaoTipoEnum>(EncryptUtils.Decrypt(Request.QueryString["OperacaoTipo"]));

                        if (this.OperacaoTipo == OperacaoTipoEnum.Detalhar)
                        {
                            this.BlockEdit(true);
                        }
                    }
                }                                       
            }

            /// <summary>
            /// Registers server-side blur handlers for the two rate fields; it is called on every
            /// request together with the other wiring.
            /// </summary>
            private void ComponentBlur()
            {
                txtPorcentagemPis.AddBlur(new ComponentDirectEvent.DirectEventHandler(this.PorcentagemPis_Blur));
                txtPorcentagemCofins.AddBlur(new ComponentDirectEvent.DirectEventHandler(this.PorcentagemCofins_Blur));               
            }

            /// <summary>
            /// Affects only the item panel: true enables it and false disables it.
            /// </summary>
            private void EnablePanels(bool value)
            {              
               this.pnlM115M515.Disabled = !value;              
            }
                       
            /// <summary>
            /// Computes value = base × rate / 100; for example, base 2000 at rate 1.65 gives 33.
            /// Any exception while reading or computing is swallowed and the value field keeps its
            /// previous content, so an empty or bad entry raises no message.
            /// </summary>
            private void PorcentagemPis_Blur(object sender, DirectEventArgs e)
            {
                try
                {                    
                    txtValorPis.SetTextValue(txtBaseCalculo.GetDecimalValue() * txtPorcentagemPis.GetDecimalValue() / 100);
                }
                catch 
                {                
                }
            }


            /// <summary>
            /// Same calculation with the COFINS rate; for example, base 2000 at rate 7.6 gives 152.
            /// </summary>
            private void PorcentagemCofins_Blur(object sender, DirectEventArgs e)
            {
                try
                {
                    txtValorCofins.SetTextValue(txtBaseCalculo.GetDecimalValue() * txtPorcentagemCofins.GetDecimalValue() / 100);
                }
                catch
                {
                }
            }

            /// <summary>
            /// Opens the popup for the selected row in read-only mode. With no row selected,
            /// FillWindowM115M515 throws and the message box shows the error.
            /// </summary>
            private void BtnDetalharM115M515_Click(object sender, DirectEventArgs e)
            {
                try
                {
                    this.FillWindowM115M515();
                    this.WindowM115M515Block(true);
                }
                catch (Exception ex)
                {
                    ControlUtils.ShowMessageBox(ex);
                }
            }

            /// <summary>
            /// Closing a viewed item leaves the popup editable and empty for its next use.
            /// </summary>
            private void BtnVoltarM115M515_Click(object sender, DirectEventArgs e)
            {
                this.windowM115M515.Hide();
                this.WindowM115M515Block(false);
                ControlUtils.LimpaTodosOsCamposNoContainer(this.windowM115M515);
            }

            /// <summary>
            /// True makes the popup read-only: confirm and cancel are hidden, back is shown, and
            /// every item field is disabled. False reverses each of these settings.
            /// </summary>
            private void WindowM115M515Block(bool value)
            {
                this.btnConfirmarM115M515.Hidden = value;
                this.btnCancelarM115M515.Hidden = value;
                this.btnVoltarM115M515.Hidden = !value;

                this.txtBaseCalculo.Disabled = value;
                this.txtDescricaoOperacao.Disabled = value;
                this.txtInformacaoComplementar.Disabled = value;

                this.txtValorPis.Disabled = value;
                this.txtCstPis.Disabled = value;
                this.txtPorcentagemPis.Disabled = value;

                this.txtValorCofins.Disabled = value;
                this.txtCstCofins.Disabled = value;
                this.txtPorcentagemCofins.Disabled = value;  
            }
                        
            /// <summary>
            /// Locks the header form and the item insert, edit and delete actions.
            /// btnDetalharM115M515 is not touched, so items can still be opened read-only.
            /// </summary>
            private void BlockEdit(bool value)
            {
                this.btnConfirmar.Disabled = value;
                this.btnIniciarM115M515.Disabled = value;

                this.rdAcrescimo.Disabled = value;
                this.rdReducao.Disabled = value;
                this.txtCodigoAjuste.Disabled = value;
                this.txtNumeroDocumento.Disabled = value;
                this.txtDescricaoAjuste.Disabled = value;
                this.txtData.Disabled = value;

                this.btnIncluirM115M515.Disabled = value;
                this.btnEditarM115M515.Disabled = value;
                this.btnExcluirM115M515.Disabled = value;
            }

            /// <summary>
            /// Clearing the item key makes BtnConfirmarM115M515Click save a fresh item instead of
            /// updating the last item that was edited.
            /// </summary>
            private void BtnIncluirM115M515_Click(object sender, DirectEventArgs e)
            {                
                ControlUtils.LimpaTodosOsCamposNoContainer(this.windowM115M515);               
                this.WindowM115M515Block(false);
                this.hiddenM115M515PrimaryKey.StatelessValue = "";
                this.windowM115M515.Show();           
            }


            /// <summary>
            /// Creates and saves the header so that items can be attached to it. On a validation
            /// failure it shows a message, focuses the field and returns with nothing saved.
            /// </summary>
            private void BtnIniciarM115M515_Click(object sender, DirectEventArgs e)
            {
                try
                {                    
                    AjusteFiscalM110M510 = new AjusteFiscalM110M510VO();
                    // The header belongs to the logged-in company; GridM115M515SPrepareGridFilters
                    // later limits items to this company's Id.
                    AjusteFiscalM110M510.Empresa = PageUtils.GetEmpresaLogada(this.Page);

                    // If neither radio is checked, TipoAjuste keeps whatever default the new
                    // entity has.
                    if (rdAcrescimo.Checked)
                    {
                        AjusteFiscalM110M510.TipoAjuste = IndicadorTipoAjusteEnum.Acrescimo;
                    }
                    else if (rdReducao.Checked)
                    {
                        AjusteFiscalM110M510.TipoAjuste = IndicadorTipoAjusteEnum.Reducao;
                    }

                    // Code, document number and date are required at this step. The description is
                    // optional here but required later by BtnConfirmar_Click.
                    if (StringUtils.IsEmpty(txtCodigoAjuste.Text))
                    {
                        ControlUtils.ShowMessageBox("Código de Ajuste Inválido");
                        txtCodigoAjuste.Focus();
                        return;
                    }

                    AjusteFiscalM110M510.CodigoAjuste = txtCodigoAjuste.Text;

                    if (StringUtils.IsEmpty(txtNumeroDocumento.Text))
                    {
                        ControlUtils.ShowMessageBox("Número Documento Inválido");
                        txtNumeroDocumento.Focus();
                        return;
                    }

                    AjusteFiscalM110M510.NumeroDocumento = txtNumeroDocumento.Text;
                    AjusteFiscalM110M510.DescricaoAjuste = txtDescricaoAjuste.Text;

                    if (txtData.GetDateTime() == null)
                    {
                        ControlUtils.ShowMessageBox("Data Inválida");
                        txtData.Focus();
                        return;
                    }

                    AjusteFiscalM110M510.DataAjuste = txtData.GetDateTime();

                    // The save runs in its own transaction. A failure is shown, rolled back and
                    // returned from before the key is stored, so the item panel stays disabled and
                    // the start button stays usable for another try.
                    using (var manager = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
                    {
                        try
                        {
                            manager.BeginTransaction();
                            manager.Save(AjusteFiscalM110M510);
                            manager.CommitTransaction();
                        }
                        catch (Exception er)
                        {
                            ControlUtils.ShowMessageBox(er);
                            manager.RollbackTransaction();
                            return;
                        }
                    }                   

                    // Storing the new header key is what later saves, grid filters and the final
                    // confirm depend on; these steps run only after the save above succeeded.
                    this.hiddenM110M510PrimaryKey.StatelessValue = AjusteFiscalM110M510.PrimaryKey;
                    // Enables the item panel, blocks a second start for the same header, and moves
                    // focus to the actions menu.
                    this.EnablePanels(true);
                    this.btnIniciarM115M515.Disabled = true;
                    this.btnAcoes.Focus();
                }
                catch (Exception ex)
                {
                   ControlUtils.ShowMessageBox(ex.Message);
                }
            }

            /// <summary>
            /// Unblocking before filling makes a popup that was last used for viewing editable
            /// again.
            /// </summary>
            private void BtnEditarM115M515_Click(object sender, DirectEventArgs e)
            {
                try
                {
                    this.WindowM115M515Block(false);              
                    this.FillWindowM115M515();
                }
                catch (Exception ex)
                {
                    ControlUtils.ShowMessageBox(ex);
                }
            }

            /// <summary>
            /// Shared by the edit and view actions. A selected grid row is required; without one
            /// the popup is hidden and an exception is thrown for the caller to show. The item is
            /// loaded by the selected record id, and its key goes into hiddenM115M515PrimaryKey so
            /// that a later confirm updates that item.
            /// </summary>
            private void FillWindowM115M515()
            {
                RowSelectionModel sm = this.gridM115M515.RowSelecionModel;

                if (sm.SelectedIndex < 0)
                {
                    this.windowM115M515.Hide();
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }

                AjusteFiscalM115M515VO entity = new AjusteFiscalM115M515VO();
                entity = EntityUtils.FillEntity(entity, sm.SelectedRecordID);

                this.hiddenM115M515PrimaryKey.StatelessValue = entity.PrimaryKey;

                txtBaseCalculo.SetTextValue(entity.BaseCalculo);
                txtDescricaoOperacao.SetTextValue(entity.DescricaoOperacao);
                txtInformacaoComplementar.SetTextValue(entity.InformacaoComplementar);

                txtValorPis.SetTextValue(entity.ValorPis);
                // Calling FillEntity on each CST reference before SearchEntity passes the complete
                // CST record to the search field.
                txtCstPis.SearchEntity(EntityUtils.FillEntity(entity.CstPis));
                txtPorcentagemPis.SetTextValue(entity.PorcentagemPis);

                txtValorCofins.SetTextValue(entity.ValorCofins);
                txtCstCofins.SearchEntity(EntityUtils.FillEntity(entity.CstCofins));
                txtPorcentagemCofins.SetTextValue(entity.PorcentagemCofins);
                                
                this.windowM115M515.Show();
            }

            /// <summary>
            /// Deletes the selected item after the client-side confirmation.
            /// </summary>
            private void BtnExcluirM115M515_Click(object sender, DirectEventArgs e)
            {
                try
                {
                    // Convert.ToBoolean accepts only "true" or "false" text, in any letter case;
                    // any other text throws and ends in the outer catch.
                    var confirmaExclusao = Convert.ToBoolean(e.ExtraParams["confirmaExclusao"]);

                    if (!confirmaExclusao)
                    {
                        return;
                    }

                    RowSelectionModel sm = this.gridM115M515.RowSelecionModel;
                   
                    if (sm.SelectedIndex < 0)
                    {
                        throw new Exception("É necessário selecionar uma linha do grid!");                    
                    }

                    // The entity is read from the grid's selected row inside the transaction. Any
                    // failure is rolled back and rethrown to the outer catch, which shows it as an
                    // application error and skips the reload and success message.
                    using (var manager = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                    {
                        try
                        {                          
                            manager.BeginTransaction();                           
                            AjusteFiscalM115M515VO obj = this.gridM115M515.GetSelectedEntity<AjusteFiscalM115M515VO>();                            
                            manager.Delete(obj);
                            manager.CommitTransaction();                            
                        }
                        catch
                        {                           
                            manager.RollbackTransaction();
                            throw;
                        }
                    }

                    ManagedEntityUtils.SetPrimaryKey(AjusteFiscalM110M510, FormaterUtils.FormatString(hiddenM110M510PrimaryKey.StatelessValue));
                    // Reloading shows the list without the deleted item.
                    this.gridM115M515.Reload();
                    ControlUtils.ShowMessageBox("Item excluido com sucesso.");

                }
                catch (Exception ex)
                {
                    ControlUtils.ShowApplicationError(ex.Message);
                }
            }

            /// <summary>
            /// Saves the popup's item under the current header, as an insert or an update depending
            /// on hiddenM115M515PrimaryKey.
            /// </summary>
            private void BtnConfirmarM115M515Click(object sender, DirectEventArgs e)
            {
                try
                {
                    using (var manager = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                    {
                        try
                        {
                           
                            manager.BeginTransaction();

                            // The header is rebuilt from the hidden key on every call, because the
                            // property value from an earlier request is gone; the item is linked
                            // to this freshly loaded header.
                            this.AjusteFiscalM110M510 = new AjusteFiscalM110M510VO();   

                            ManagedEntityUtils.SetPrimaryKey(AjusteFiscalM110M510, FormaterUtils.FormatString(hiddenM110M510PrimaryKey.StatelessValue));
                            this.AjusteFiscalM110M510 = EntityUtils.FillEntity<AjusteFiscalM110M510VO>(this.AjusteFiscalM110M510);

                            AjusteFiscalM115M515VO obj = new AjusteFiscalM115M515VO();
                            obj.AjusteFiscalM110M510 = AjusteFiscalM110M510;
                            // Stored amounts are whatever the fields hold; they are not
                            // recalculated here from base and rate.
                            obj.BaseCalculo = this.txtBaseCalculo.GetDecimalValue();
                            obj.DescricaoOperacao = this.txtDescricaoOperacao.Text;
                            obj.InformacaoComplementar = this.txtInformacaoComplementar.Text;

                            obj.ValorPis = this.txtValorPis.GetDecimalValue();
                            obj.CstPis = this.txtCstPis.GetEntity<EfdCstPisVO>();
                            obj.PorcentagemPis = this.txtPorcentagemPis.GetDecimalValue();

                            obj.ValorCofins = this.txtValorCofins.GetDecimalValue();
                            obj.CstCofins = this.txtCstCofins.GetEntity<EfdCstCofinsVO>();
                            obj.PorcentagemCofins = this.txtPorcentagemCofins.GetDecimalValue();
                                    

                            // An item key, set by FillWindowM115M515, makes this an update: the
                            // key is applied and the object is marked loaded before Save. An empty
                            // key, as left by Incluir or a previous confirm, keeps a fresh object
                            // for Save.
                            if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenM115M515PrimaryKey.StatelessValue)))
                            {
                                ManagedEntityUtils.SetPrimaryKey(obj, FormaterUtils.FormatString(hiddenM115M515PrimaryKey.StatelessValue));
                                obj.MakeLoaded();
                            }

                            manager.Save(obj);

                            manager.CommitTransaction();

                            // The grid refresh, key clear and hiding run only after the commit. On
                            // failure, the rollback and rethrow leave the popup open with its
                            // data, and the outer catch shows the message.
                            this.gridM115M515.Reload();
                            this.hiddenM115M515PrimaryKey.StatelessValue = null;
                            this.windowM115M515.Hide();
                        }
                        catch
                        {
                            manager.RollbackTransaction();
                            throw;
                        }
                    }
                }
                catch (Exception ex)
                {
                    ControlUtils.ShowMessageBox(ex.Message);
                }
            }

            /// <summary>
            /// Discards popup input without saving. The item key is not cleared here, but Incluir
            /// clears it and Editar overwrites it before the next save.
            /// </summary>
            private void BtnCancelarM115M515Click(object sender, DirectEventArgs e)
            {               
                this.windowM115M515.Hide();               
                ControlUtils.LimpaTodosOsCamposNoContainer(this.windowM115M515);
            }

            /// <summary>
            /// Fills the header form from the stored record and reloads the grid, whose filters
            /// read the key written back here.
            /// </summary>
            private void LoadNotaFiscal(string primaryKey)
            {           
                this.AjusteFiscalM110M510 = new AjusteFiscalM110M510VO();
                this.AjusteFiscalM110M510 = EntityUtils.FillEntity(this.AjusteFiscalM110M510, primaryKey);
                this.hiddenM110M510PrimaryKey.StatelessValue = AjusteFiscalM110M510.PrimaryKey;

                txtCodigo.SetTextValue(AjusteFiscalM110M510.Id);

                // A type other than these two leaves both radios unchanged.
                if (AjusteFiscalM110M510.TipoAjuste == IndicadorTipoAjusteEnum.Acrescimo)
                {
                    rdAcrescimo.Checked = true;                
                }
                else if (AjusteFiscalM110M510.TipoAjuste == IndicadorTipoAjusteEnum.Reducao)
                {
                    rdReducao.Checked = true;     
                }

                txtCodigoAjuste.SetTextValue(AjusteFiscalM110M510.CodigoAjuste);

                txtNumeroDocumento.SetTextValue(AjusteFiscalM110M510.NumeroDocumento);
                txtDescricaoAjuste.SetTextValue(AjusteFiscalM110M510.DescricaoAjuste);
                txtData.SetTextValue(AjusteFiscalM110M510.DataAjuste);
        
                this.gridM115M515.Reload();
            }  


            /// <summary>
            /// Final confirm of the header. It requires a started header, reloads it by key, and
            /// applies the form values with the same checks as the start step plus a required
            /// description. It then saves and closes the parent.
            /// </summary>
            public void BtnConfirmar_Click(object sender, DirectEventArgs e)
            {
                try
                {
                    // An empty key means no header was loaded or started, so there is nothing to
                    // confirm; the message is shown by the outer catch.
                    if (StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenM110M510PrimaryKey.StatelessValue)))
                    {
                        throw new Exception("Registor M110/M510 não Inicializado.");
                    }
                   
                    this.AjusteFiscalM110M510 = new AjusteFiscalM110M510VO();

                    ManagedEntityUtils.SetPrimaryKey(AjusteFiscalM110M510, FormaterUtils.FormatString(hiddenM110M510PrimaryKey.StatelessValue));
                    this.AjusteFiscalM110M510 = EntityUtils.FillEntity<AjusteFiscalM110M510VO>(this.AjusteFiscalM110M510);

                    if (rdAcrescimo.Checked)
                    {
                        AjusteFiscalM110M510.TipoAjuste = IndicadorTipoAjusteEnum.Acrescimo;
                    }
                    else if (rdReducao.Checked)
                    {
                        AjusteFiscalM110M510.TipoAjuste = IndicadorTipoAjusteEnum.Reducao;
                    }

                    if (StringUtils.IsEmpty(txtCodigoAjuste.Text))
                    {
                        ControlUtils.ShowMessageBox("Código de Ajuste Inválido");
                        txtCodigoAjuste.Focus();
                        return;
                    }

                    AjusteFiscalM110M510.CodigoAjuste = txtCodigoAjuste.Text;


                    if (StringUtils.IsEmpty(txtNumeroDocumento.Text))
                    {
                        ControlUtils.ShowMessageBox("Número Documento Inválido");
                        txtNumeroDocumento.Focus();
                        return;
                    }

                    AjusteFiscalM110M510.NumeroDocumento = txtNumeroDocumento.Text;

                    // The description is required here even though BtnIniciarM115M515_Click
                    // accepts it empty.
                    if (StringUtils.IsEmpty(txtDescricaoAjuste.Text))
                    {
                        ControlUtils.ShowMessageBox("Descrição Inaválida");
                        txtDescricaoAjuste.Focus();
                        return;
                    }

                    AjusteFiscalM110M510.DescricaoAjuste = txtDescricaoAjuste.Text;

                    if (txtData.GetDateTime() == null)
                    {
                        ControlUtils.ShowMessageBox("Data Inválida");
                        txtData.Focus();
                        return;
                    }

                    AjusteFiscalM110M510.DataAjuste = txtData.GetDateTime();

                    using (var manager = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
                    {
                        try
                        {
                            manager.BeginTransaction();
                            // The reloaded header is marked loaded before Save, as an edited item
                            // is, so the save applies to the existing record.
                            AjusteFiscalM110M510.MakeLoaded();
                            manager.Save(AjusteFiscalM110M510);
                            manager.CommitTransaction();
                        }
                        catch (Exception er)
                        {
                            // On failure the error is shown and the transaction rolled back, and
                            // the return keeps the page open without the success message.
                            ControlUtils.ShowMessageBox(er);
                            manager.RollbackTransaction();
                            return;
                        }
                    }

                    // This message and the closing of the parent run only after the save above
                    // succeeded.
                    ControlUtils.ShowMessageBox("M110/M510 concluída com sucesso.");
                    ControlUtils.Call(ControlUtils.GetDestroyParentControl(""));
                }
                catch (Exception ex)
                {
                    ControlUtils.ShowMessageBox(ex.Message);
                }
            }

            /// <summary>
            /// Runs when the grid prepares its filters, and adds none when there is no header key.
            /// With a key, the header is loaded and items are limited to that header's Id and its
            /// company's Id.
            /// </summary>
            private void GridM115M515SPrepareGridFilters()
            {
                AjusteFiscalM115M515VO instance = new AjusteFiscalM115M515VO();

                if (!StringUtils.IsEmpty(FormaterUtils.FormatString(this.hiddenM110M510PrimaryKey.StatelessValue)))
                {
                    this.AjusteFiscalM110M510 = new AjusteFiscalM110M510VO();
                    ManagedEntityUtils.SetPrimaryKey(this.AjusteFiscalM110M510, FormaterUtils.FormatString(hiddenM110M510PrimaryKey.StatelessValue));
                    this.AjusteFiscalM110M510 = EntityUtils.FillEntity<AjusteFiscalM110M510VO>(this.AjusteFiscalM110M510);

                    this.gridM115M515.AddPreFilter(() => instance.AjusteFiscalM110M510.Id, this.AjusteFiscalM110M510.Id, true);
                    this.gridM115M515.AddPreFilter(() => instance.AjusteFiscalM110M510.Empresa.Id, this.AjusteFiscalM110M510.Empresa.Id, true);
                }
            }


            /// <summary>
            /// Configures the grid for item entities: no auto-load, no paging, hidden footer,
            /// ordering by Id, and the columns below. Rows appear only after a Reload, which
            /// LoadNotaFiscal and the save and delete handlers perform.
            /// </summary>
            private void GridM115M515sFrmLoad(ConsultaEventArgs args)
            {
                AjusteFiscalM115M515VO instance = new AjusteFiscalM115M515VO();

                args.GridPanel.SearchConfig.Title = "";
                args.GridPanel.SearchConfig.EntityInstance = instance;
                args.GridPanel.EntityType = instance.GetType();
                args.GridPanel.StorePrimary.AutoLoad = false;

                args.GridPanel.HasPagination = false;

                args.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderBy.NewList(() => instance.Id);
                args.GridPanel.FooterToolBar.Visible = false;

                // The column widths below are passed to ColumnMetaData exactly as written.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => instance.Id, new UI.Entity.Controls.Grids.Columns.ColumnMetaData
                {
                    Sortable = true,
                    Header = "Código",
                    Width = 10,
                    Renderer = new IntegerRenderer()
                });

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => instance.DescricaoOperacao, new UI.Entity.Controls.Grids.Columns.ColumnMetaData
                {
                    Sortable = true,
                    Header = "Descrição",
                    Width = 35,
                    Renderer = new TextRenderer()
                });

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => instance.BaseCalculo, new UI.Entity.Controls.Grids.Columns.ColumnMetaData
                {
                    Sortable = true,
                    Header = "Base Cálculo",
                    Width = 20,
                    Renderer = new DecimalFlexRenderer()
                });

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => instance.PorcentagemPis, new UI.Entity.Controls.Grids.Columns.ColumnMetaData
                {
                    Alignment = Alignment.Center,                  
                    Header = "PIS %",
                    Width = 20,
                    Renderer = new DecimalFlexRenderer()
                });

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => instance.CstPis, new UI.Entity.Controls.Grids.Columns.ColumnMetaData
                {
                    Alignment = Alignment.Center,
                    Sortable = true,
                    Header = "CST PIS",
                    Width = 20,
                    Renderer = new TextRenderer()
                });
               
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => instance.ValorPis, new UI.Entity.Controls.Grids.Columns.ColumnMetaData
                {
                    Alignment = Alignment.Center,
                    Sortable = true,
                    Header = "Valor PIS",
                    Width = 20,
                    Renderer = new DecimalFlexRenderer()
                });

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => instance.PorcentagemCofins, new UI.Entity.Controls.Grids.Columns.ColumnMetaData
                {
                    Alignment = Alignment.Center,                  
                    Header = "PIS %",
                    Width = 20,
                    Renderer = new DecimalFlexRenderer()
                });

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => instance.CstCofins, new UI.Entity.Controls.Grids.Columns.ColumnMetaData
                {
                    Alignment = Alignment.Center,
                    Sortable = true,
                    Header = "CST PIS",
                    Width = 20,
                    Renderer = new TextRenderer()
                });

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => instance.ValorCofins, new UI.Entity.Controls.Grids.Columns.ColumnMetaData
                {
                    Alignment = Alignment.Center,
                    Sortable = true,
                    Header = "Valor PIS",
                    Width = 20,
                    Renderer = new DecimalFlexRenderer()
                });

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => instance.InformacaoComplementar, new UI.Entity.Controls.Grids.Columns.ColumnMetaData
                {
                    Alignment = Alignment.Center,
                    Sortable = true,
                    Header = "Informações",
                    Width = 30,
                    Renderer = new TextRenderer()
                });
            }                   
    }
}
