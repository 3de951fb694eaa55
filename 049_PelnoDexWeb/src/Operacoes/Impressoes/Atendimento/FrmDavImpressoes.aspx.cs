/*
 * Sets up a print page for one DAV record on the WMImpressoes master page. Page_Load decrypts the
 * record key from the query string and passes it, the menu id and three callbacks to the master.
 * The master then calls back for the report parameter dictionary, for the customer's person
 * record, and before it loads its print list, when a single "DAV" button is added with print,
 * email and attachment handlers. The parameter and person lookups and the email handler all read
 * DavPrimaryKey, so it must be set in Page_Load before any of them runs. Exceptions in the click
 * handlers are shown as error notifications instead of being rethrown.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Ext.Net;
using PelnoDex.Business;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Reports;
using PelnoDex.Domain.Entities;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Web.Gui.Controls.Operacao.Email;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Gui.Master.Pages.Sistema;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using PelnoDex.Domain.Entities.Operacao.Atendimento.Distribuidora;
using PelnoDex.Business.Operacoes.Atendimento.Distribuidora;

namespace PelnoDex.Web.Operacoes.Impressoes.Atendimento
{
    public partial class FrmDavImpressoes : WPGenerica
    {

        #region Propriedades


        /// <summary>
        /// Plain (decrypted) key of the DAV being printed; it lives only on this page instance, so
        /// Page_Load fills it again on every request.
        /// </summary>
        private String DavPrimaryKey
        {
            get;
            set;
        }


        #endregion

        #region Estados & eventos da página

        /// <summary>
        /// Inicialização da página, status do objeto = indefinido
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void Page_Load(object sender, EventArgs e)
        {
            // The base page load runs first, so the master and MenuId are ready before the
            // settings below are assigned.
            base.Page_Load(sender, e);

            // The query value arrives encrypted; the decrypted key is what the criteria lookups
            // and OpenMailWindow receive later.
            DavPrimaryKey = Veltatec.Base.Utils.EncryptUtils.Decrypt(Request.QueryString["DavPrimaryKey"]);
            

            Master.PrimaryKey = DavPrimaryKey;

            Master.MenuId = MenuId;

            // Assigned with =, so this delegate replaces any earlier one; OnGetPessoa below uses
            // += and is combined with handlers already attached.
            Master.GetParameterDictionary = Master_OnGetParameterList;

            Master.BeforeLoadImpressoes = Master_BeforeLoadImpressoes;
            
            Master.OnGetPessoa += Master_OnGetPessoa;
        }


        private PessoaVO Master_OnGetPessoa()
        {
            var dav = new DavVO();

            // Reloads the DAV by its key, with the client's person Id as the only listed
            // expression, so that the chain Atendimento.Cliente.Pessoa can be read below.
            dav = Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria<DavVO>(
                                                          dav,
                                                          ExpressionList.New(new Expression<Func<object>>[]
                                                                { 
                                                                  () => dav.Atendimento.Cliente.Pessoa.Id
                                                                }),

                                                               DetachedCriteria.NewFromKeys(dav,
                                                               DavPrimaryKey)
                                                          );

            // Returns the person object reached through the loaded DAV, not a separately fetched
            // record.
            return dav.Atendimento.Cliente.Pessoa;

        }

        private bool Master_BeforeLoadImpressoes()
        {
            // Registers one button: the print handler, the email handler and DavEmailAnexo, which
            // builds the attachment when the master asks for it.
            Master.AddButton("Dav", "E_Dav", davImpressao_Click, davEmail_Click, false, "DAV", this.DavEmailAnexo);

            return false;
        }

        private void davImpressao_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // The report definition is fetched again on each click, and the master prints it
                // under the title "DAV".
                Master.Imprimir("DAV", DAVBusiness.GetRelatorioDAV());
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        private void davEmail_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // The clicked button's Tag is passed along; a sender that is not a PButton, or a
                // null Tag, throws, and the catch below reports it.
                Master.OpenMailWindow("DAV", DavPrimaryKey, ((PButton)sender).Tag.ToString());
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        private EmailAnexoArgs DavEmailAnexo()
        {
            // The attachment uses the same title and report as printing, so the emailed file
            // matches the printed one.
            return Master.GetAnexo("DAV", DAVBusiness.GetRelatorioDAV());
        }
        // Sobrescrita para definir os Parametros do relatorio
        private Dictionary<string, ParameterItem> Master_OnGetParameterList()
        {
            var dav = new DavVO();

            // Loads the DAV's own Id and its company Id, the two values the report parameters
            // need.
            dav = Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria<DavVO>(
                                                            dav,
                                                            ExpressionList.New(new Expression<Func<object>>[]
                                                                { 
                                                                  () => dav.Id,
                                                                  () => dav.Empresa.Id
                                                                }),

                                                               DetachedCriteria.NewFromKeys(dav,
                                                               DavPrimaryKey)
                                                          );
            // Starts as false, so hiding cancelled items is the default.
            var canceladosDeveSerExibidos = default(Boolean);

            try
            {
                var empresa = dav.Empresa;

                // Reads the company preference that decides whether cancelled items appear on the
                // DAV report.
                canceladosDeveSerExibidos = PreferenciaEmpresaAtendimentoBusiness.GetExibirItensCanceladosRelatorioDav(empresa);
            }
            catch
            {
                // Any failure while reading the preference falls back to false, and cancelled
                // items are then hidden.
                canceladosDeveSerExibidos = false;
            }


            // definição dos parâmetros utilizados pelo relatório, 
            // deve-se sobrescrever o método Master_OnGetParameterList, com a mesma condição.
            return new Dictionary<string, ParameterItem>
                   {
                       {
                           "cEmpresa", new ParameterItem
                                       {Type = typeof (String).ToString(), Value = dav.Empresa.Id.FormatInteger()}
                           },
                       {
                           "cDAV", new ParameterItem
                                          {Type = typeof (String).ToString(), Value = dav.Id.FormatInteger()}
                           },
                        {"notCanceled", new ParameterItem
                                       {Type = typeof (String).ToString(), Value = canceladosDeveSerExibidos ? "0" : "1"}
                           },
                   };
        }

        #endregion

        #region Propriedades do Master Page

        /// <summary>
        /// Propriedade que exibe o Objeto Master Page específico
        /// </summary>
        public WMImpressoes Master
        {
            // Casts the page's master; a page placed on any other master type throws
            // InvalidCastException here.
            get { return (WMImpressoes)base.Master; }
        }

        #endregion
    }
}
