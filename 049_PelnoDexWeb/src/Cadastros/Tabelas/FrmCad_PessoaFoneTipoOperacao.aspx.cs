/*
 * Edit form for PessoaFoneTipoVO records. Page load subscribes one master handler, and that
 * handler binds the code and description text boxes to the entity's Id and Descricao properties.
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
using PelnoDex.Domain.Entities.Cadastro.Pessoa;

namespace PelnoDex.Web.Cadastros.Tabelas
{    
	public partial class FrmCad_PessoaFoneTipoOperacao : WPCadastroOperacao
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
            // The instance is never filled; it exists only so the lambdas can name the bound
            // properties.
            var entityInstance = new PessoaFoneTipoVO();

            txtCodigo.SetDataColumn(() => entityInstance.Id);

            txtDescricao.SetDataColumn(() => entityInstance.Descricao);
        }
	}
}
