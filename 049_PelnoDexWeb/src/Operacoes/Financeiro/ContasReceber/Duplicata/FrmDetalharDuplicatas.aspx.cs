/*
 * Sets the panel title of the master page that shows or edits a receivable duplicata. On each load
 * the page subscribes its FillForm handler to the master's FillForm event, and the master then
 * calls it with the record's primary key. FillForm ignores the key and only picks the title from
 * the master's operation type.
 */
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Master.Pages;
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Ext.Net;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Duplicata;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Business.Arguments;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Duplicata;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Generic;
using Veltatec.Base.Utils;
using PelnoDex.Web.UI.Utils;
using Veltatec.Data.Framework.Util;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Master;

namespace PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Duplicata
{
    public class FrmDetalharDuplicatas : WPGenerica
    {
        
        protected override void Page_Load(object sender, System.EventArgs e)
        {
            // The base load runs first so that the shared page setup is done before this page
            // subscribes to the master.
            base.Page_Load(sender,e);
            // The page object is rebuilt on every request, so the subscription is made on every
            // load, postbacks included.
            this.Master.FillForm += new Action<string>(FillForm);
        }

        protected void FillForm(string primaryKey)
        {
            try
            {
                // Only the Detalhar operation type gets the view title; any other value, not just
                // an edit type, shows "Editar Duplicata".
                this.Master.PanelTitulo.Title = this.Master.OperacaoTipoEnum == OperacaoTipoEnum.Detalhar ? "Detalhar Duplicata" : "Editar Duplicata";
            }
            catch
            {
                throw;
            }
        }

        
        /// <summary>
        /// Hides the inherited Master with a typed version; a master of another type makes the cast
        /// throw InvalidCastException.
        /// </summary>
        public new WMContaReceberDetalhar Master
        {
            get { return (WMContaReceberDetalhar)base.Master; }            
        }   

    }
}
