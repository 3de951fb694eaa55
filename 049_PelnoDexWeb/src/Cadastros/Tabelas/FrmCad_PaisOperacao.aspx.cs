/*
 * Edit form for PaisVO records. Page load subscribes one master handler, and that handler binds
 * the code and name text boxes to the entity's Id and Nome properties. This form has no validation
 * handler of its own.
 */
using System;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Gui.Master.Pages;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Web.Cadastros.Tabelas
{    
	public partial class FrmCad_PaisOperacao : WPCadastroOperacao
	{        
        public new WMCadastroOperacao Master
        {
            get { return (WMCadastroOperacao)base.Master; }
        }

        protected override void Page_Load(object sender, EventArgs e)
		{
			base.Page_Load(sender, e);

            Master.OnFrmLoad += Master_OnFrmLoad;
		}

        void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            // The empty instance only serves the lambdas below, which tell SetDataColumn which
            // property each box maps to.
            var entityInstance = new PaisVO();

            txtCodigo.SetDataColumn(() => entityInstance.Id);

            txtNome.SetDataColumn(() => entityInstance.Nome);
        }
	}
}
