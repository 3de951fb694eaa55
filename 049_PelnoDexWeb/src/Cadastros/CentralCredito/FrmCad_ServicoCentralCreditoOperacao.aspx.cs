/*
 * Edits a ServicoCentralCreditoVO directly, with no child controls. On load it switches the master
 * to manual fill and save and binds code, description, commission, price and inactive flag to
 * their columns. Filling copies those values into the form, and saving reads back all but the code
 * and saves.
 */
using System;

using Ext.Net;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Extensions;

using Veltatec.Data.Framework.Enum;

using PelnoDex.Domain.Entities.Cadastro.CentralCredito;

namespace PelnoDex.Web.Cadastros.CentralCredito
{
    public partial class FrmCad_ServicoCentralCreditoOperacao : WPGenerica
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            Master.OnFrmLoad += Master_OnFrmLoad;
            Master.OnManualFillForm += Master_OnManualFillForm;
            Master.OnManualSaveEntity += Master_OnManualSaveEntity;
        }

        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            // Parametriza saveform
            args.IsAutomaticallyFillEntity = false;
            args.IsAutomaticallyFillForm = false;
            args.IsManualSave = true;

            // Cria instâncias
            ServicoCentralCreditoVO servico = new ServicoCentralCreditoVO();
            
            // Preenche campos
            this.txtCodigo.SetDataColumn(() => servico.Id);
            this.txtDescricao.SetDataColumn(() => servico.Descricao);
            this.txtComissao.SetDataColumn(() => servico.Comissao);
            this.txtPreco.SetDataColumn(() => servico.Preco);
            this.chkInativo.SetDataColumn(() => servico.Inativo);
        }

        private void Master_OnManualFillForm(ManualOperationEventArgs args)
        {
            ServicoCentralCreditoVO servico;

            servico = (ServicoCentralCreditoVO)args.EntityInstance;

            // The code is shown but never read back on save, so the Id stays as the entity holds
            // it.
            this.txtCodigo.SetTextValue(servico.Id);
            this.txtDescricao.SetTextValue(servico.Descricao);
            this.txtComissao.SetTextValue(servico.Comissao);
            this.txtPreco.SetTextValue(servico.Preco);
            this.chkInativo.SetEntityValue(servico);
        }

        private void Master_OnManualSaveEntity(ManualOperationEventArgs args)
        {

            try
            {
                ServicoCentralCreditoVO servico = (ServicoCentralCreditoVO)args.EntityInstance;

                servico.Descricao = this.txtDescricao.Text;
                // Commission and price are parsed from the text boxes as decimals by
                // GetDecimalValue.
                servico.Comissao = this.txtComissao.GetDecimalValue();
                servico.Preco = this.txtPreco.GetDecimalValue();
                UserControlsExtension.SetEntityValue(servico, this.chkInativo);
                args.EntityManager.Save(servico);
                args.IsOperationOk = true;
            }
            catch
            {
                // Rethrows unchanged, so any failure above propagates with IsOperationOk still
                // unset.
                throw;
            }
        }
        

        /// <summary>
        /// Typed view of the master; the cast throws under any other master type.
        /// </summary>
        public new WMCadastroOperacao Master => (WMCadastroOperacao)base.Master;
    }
}
