/*
 * Edit form for MunicipioVO records. Page load only subscribes Master_OnFrmLoad. That handler
 * binds the code and name boxes, fills the txtSigla combo from all UnidadeFederativaVO rows, binds
 * it to Sigla, and sets up txtcPais as a lookup field for the Pais property.
 */
using System;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Gui.Master.Pages;

namespace PelnoDex.Web.Cadastros.Tabelas
{    
	public partial class FrmCad_MunicipioOperacao : WPCadastroOperacao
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
            // The instance stays empty; the lambdas use it only to name the bound properties.
            var entityInstance = new MunicipioVO();

            txtCodigo.SetDataColumn(() => entityInstance.Id);

            txtNome.SetDataColumn(() => entityInstance.Nome);

            // The using block disposes the manager right after the list is read, so the session
            // exists only to populate the combo.
            using (var manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                UnidadeFederativaVO UF = new UnidadeFederativaVO();
                // GetAll reads every UF row sorted by Sigla, and the combo keeps that order. With
                // rows "SP", "AC", "RJ", the items become AC, RJ, SP.
                var listaUF = manager.GetAll(UF, new OrderBy(() => UF.Sigla));

                foreach (UnidadeFederativaVO uf in listaUF)
                {
                    // Only Text is set on each item, so the sigla is the item's only content.
                    Ext.Net.ListItem li = new Ext.Net.ListItem();

                    li.Text = uf.Sigla;

                    txtSigla.Items.Add(li);
                }       
            }
            
            // The binding is set after the items are added, so the combo already holds its options
            // when it is tied to Sigla.
            txtSigla.SetDataColumn(() => entityInstance.Sigla);

            txtcPais.SetDataColumn(() => entityInstance.Pais);

            // txtNomePais is the text control paired with the lookup field and sits beside it in
            // the designer's composite field.
            txtcPais.DefaultTextControl = txtNomePais;

            // This URL points at FrmCad_Pais.aspx, the listing page shown earlier.
            txtcPais.ConsultaUrl = "~/Cadastros/Tabelas/FrmCad_Pais.aspx";

            // The click trigger and the special-key event both go to the shared extension
            // handlers, so the lookup responds the same way to mouse and keyboard.
            txtcPais.DirectEvents.TriggerClick.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event;

            txtcPais.DirectEvents.SpecialKey.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
        }
	}
}
