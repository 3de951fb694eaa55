/*
 * Sets up a print page for one load-distribution record on the WMImpressoes master page. Page_Load
 * decrypts the record key from the query string and passes it, the menu id and two callbacks to
 * the master. Before loading its print list, the master calls back so that a single button is
 * added with print, email and attachment handlers; it also asks for the report parameters, which
 * come from a fresh lookup of the record by its key. Both the parameter lookup and the email
 * handler read DistribuicaoCargaPrimaryKey, so Page_Load must set it first. Exceptions in the
 * click handlers are shown as error notifications.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Business;
using PelnoDex.Business.Operacoes.Atendimento.Distribuidora;
using PelnoDex.Business.Reports;
using PelnoDex.Domain.Entities;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Atendimento.Distribuidora;
using PelnoDex.Web.Gui.Controls.Operacao.Email;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Gui.Master.Pages.Sistema;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Ext.Net;

namespace PelnoDex.Web.Operacoes.Impressoes.Distribuidora
{
    public partial class FrmDistribuicaoCargaImpressoes : WPGenerica
    {
        #region Propriedades


        /// <summary>
        /// Decrypted key of the load distribution; kept only on this page instance and set again by
        /// Page_Load on each request.
        /// </summary>
        private String DistribuicaoCargaPrimaryKey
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
            // Base page setup runs before the master is configured below.
            base.Page_Load(sender, e);

            // The query value is encrypted; later criteria lookups and the email window use the
            // decrypted form.
            DistribuicaoCargaPrimaryKey = Veltatec.Base.Utils.EncryptUtils.Decrypt(Request.QueryString["DistribuicaoCargaPrimaryKey"]);


            Master.PrimaryKey = DistribuicaoCargaPrimaryKey;

            Master.MenuId = MenuId;

            // Both callbacks are assigned with =, replacing any delegates set earlier on the
            // master.
            Master.GetParameterDictionary = Master_OnGetParameterList;

            Master.BeforeLoadImpressoes = Master_BeforeLoadImpressoes;
        }

       



        private bool Master_BeforeLoadImpressoes()
        {
            var distribuicaoCarga = new DistribuicaoCargaVO();

            // Looks the record up by its decrypted key, listing its Id and company Id as the
            // expressions.
            distribuicaoCarga = Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria<DistribuicaoCargaVO>(
                                                            distribuicaoCarga,
                                                            ExpressionList.New(new Expression<Func<object>>[]
                                                                { 
                                                                  () => distribuicaoCarga.Id,
                                                                  () => distribuicaoCarga.Empresa.Id
                                                                }),

                                                               DetachedCriteria.NewFromKeys(distribuicaoCarga, 
                                                               DistribuicaoCargaPrimaryKey)
                                                          );
            // One button is registered with print and email click handlers plus
            // DistribuicaoCargaEmailAnexo, which the master calls when it needs the attachment.
            Master.AddButton("DistribuicaoCarga", "E_DistribuicaoCarga", distribuicaoCargaImpressao_Click, distribuicaoCargaEmail_Click, false, "Distribuição de Carga", this.DistribuicaoCargaEmailAnexo);
            return false;
        }

        private void distribuicaoCargaImpressao_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // The report definition is fetched again on each click and printed under the title
                // "Distribuição de Carga".
                Master.Imprimir("Distribuição de Carga", DistribuidoraBusiness.GetRelatorioDistribuicaoCarga());
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        private void distribuicaoCargaEmail_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // The sending button's Tag is passed to the mail window; a non-PButton sender or a
                // null Tag throws and is reported by the catch below.
                Master.OpenMailWindow("Distribuição de Carga", DistribuicaoCargaPrimaryKey, ((PButton)sender).Tag.ToString());
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }
        
        private EmailAnexoArgs DistribuicaoCargaEmailAnexo()
        {
            // Uses the same title and report as printing, so the attachment matches the printout.
            return Master.GetAnexo("Distribuição de Carga", DistribuidoraBusiness.GetRelatorioDistribuicaoCarga());
        }
        // Sobrescrita para definir os Parametros do relatorio
        private Dictionary<string, ParameterItem> Master_OnGetParameterList()
        {
            var distribuicaoCarga = new DistribuicaoCargaVO();

            // Each call reloads the record, so the parameters reflect its current company and Id.
            distribuicaoCarga = Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria<DistribuicaoCargaVO>(
                                                            distribuicaoCarga,
                                                            ExpressionList.New(new Expression<Func<object>>[]
                                                                { 
                                                                  () => distribuicaoCarga.Id,
                                                                  () => distribuicaoCarga.Empresa.Id
                                                                }),

                                                               DetachedCriteria.NewFromKeys(distribuicaoCarga,
                                                               DistribuicaoCargaPrimaryKey)
                                                          );

            // definição dos parâmetros utilizados pelo relatório, 
            // deve-se sobrescrever o método Master_OnGetParameterList, com a mesma condição.
            return new Dictionary<string, ParameterItem>
                   {
                       {
                           "cEmpresa", new ParameterItem
                                       {Type = typeof (String).ToString(), Value = distribuicaoCarga.Empresa.Id.FormatInteger()}
                           },
                       {
                           "cDistribuicaoCarga", new ParameterItem
                                          {Type = typeof (String).ToString(), Value = distribuicaoCarga.Id.FormatInteger()}
                           }                        
                   };
        }

        #endregion

        #region Propriedades do Master Page

        /// <summary>
        /// Propriedade que exibe o Objeto Master Page específico
        /// </summary>
        public WMImpressoes Master
        {
            // Casts the page's master to WMImpressoes; any other master type throws
            // InvalidCastException.
            get { return (WMImpressoes)base.Master; }
        }

        #endregion
    }
}
