/*
 * Edit form for BairroVO records. Page load subscribes two handlers on the master. One binds the
 * code and name text boxes to entity properties when the form loads. The other rejects a save when
 * a different record already has the typed name.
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
	public partial class FrmCad_BairroOperacao : WPCadastroOperacao
	{        
        public new WMCadastroOperacao Master
        {
            get { return (WMCadastroOperacao)base.Master; }
        }

        protected override void Page_Load(object sender, EventArgs e)
		{
			base.Page_Load(sender, e);

            Master.OnFrmLoad += Master_OnFrmLoad;

            Master.OnValidateFormFields += Master_OnValidateFormFields;
		}

        /// <summary>
        /// The check matches names exactly, so the same name with different spacing or case passes
        /// if the data layer compares strictly.
        /// </summary>
        void Master_OnValidateFormFields(ValidateFormFieldsEventArgs args)
        {
            string bairroNome = txtNome.Text;

            BairroVO bairro = new BairroVO();

            // The empty instance only serves the lambda that names the Nome property. The lookup
            // result replaces it, and the null check below treats "no match" as "no conflict".
            bairro = EntityUtils.GetEntityByCriteria<BairroVO>(bairro,
                    DetachedCriteria.New(() => bairro.Nome == bairroNome));

            // The record being edited is not a duplicate of itself, so saving an existing
            // neighbourhood under its unchanged name passes.
            if (bairro != null && bairro.PrimaryKey != Master.EntityKeyValuesSerialized){

                // Throwing is how this handler stops the save; it does not use args to cancel.
                throw new Exception("Um bairro com o mesmo nome já existe.");

            }

        }

        /// <summary>
        /// The instance is never filled. SetDataColumn only reads the lambdas to learn which
        /// property each box maps to.
        /// </summary>
        void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            var entityInstance = new BairroVO();

            txtCodigo.SetDataColumn(() => entityInstance.Id);

            txtNome.SetDataColumn(() => entityInstance.Nome);
        }
	}
}
