/*
 * Edit form for one contact-agenda record. On the master's form-load event, each control is bound
 * to a property of AgendaContatoVO. The person, neighbourhood and municipality lookup fields each
 * get a search page and trigger handlers. The CEP field gets an extra trigger whose server handler
 * queries the postal code, fills in the street, and finds or creates the neighbourhood. It also
 * finds the municipality by name and state and loads both into their lookup fields. Any error in
 * that handler is shown as a notification and sends focus back to the CEP box.
 */
using Veltatec.Base.Utils;

using System;
using System.Linq;

using Veltatec.Data.Utils;
using PelnoDex.WebUtils.Result;
using PelnoDex.WebUtils.Utils;
using Ext.Net;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;

namespace PelnoDex.Web.Cadastros.Pessoa
{
	public class FrmCad_AgendaContatoOperacao : WPCadastroOperacao
	{
		#region Controls

			protected PPanel pnlPrincipal;
			protected PTextBox txtCodigo;
			protected PTextBox txtNome;
			protected CompositeField cpfPessoa;
			protected PEntitySearchField txtPessoa;
			protected PTextBox txtPessoaDescricao;
			protected PTriggerField txtCep;
			protected PTextBox txtEndereco;
			protected PTextBox txtNumero;
			protected PTextBox txtComplemento;
			protected CompositeField cpfBairro;
			protected PEntitySearchField txtBairro;
			protected PTextBox txtBairroDescricao;
			protected CompositeField cpfMunicipio;
			protected PEntitySearchField txtMunicipio;
			protected PTextBox txtMunicipioDescricao;
			protected PTextBox txtEmail;
			protected PTextBox txtFone;
			protected PTextBox txtCelular;
			protected PTextArea txtObservacao;
			protected PCheckBox chkInativo;

		#endregion

		#region Propertie

			public new WMCadastroOperacao Master => (WMCadastroOperacao)base.Master;

		#endregion

		#region Methods

			protected override void Page_Load(object sender, EventArgs e)
			{
				base.Page_Load(sender, e);
				Master.OnFrmLoad += Master_OnFrmLoad;
			}

			/// <summary>
			/// Binding happens in the master's form-load event rather than in Page_Load; the entity
			/// instance only supplies property names to SetDataColumn.
			/// </summary>
			private void Master_OnFrmLoad(Arguments.FrmLoadEventArgs args)
			{
				AgendaContatoVO entityInstance = new AgendaContatoVO();

				txtCodigo.SetDataColumn(() => entityInstance.Id);
				txtNome.SetDataColumn(() => entityInstance.Nome);

				txtPessoa.SetDataColumn(() => entityInstance.Pessoa);
				// The description box next to the code shows the chosen entity's text.
				// TriggerClick opens the ConsultaUrl page, and SpecialKey fires on special keys
				// such as Enter; both use the shared UserControlsExtension handlers.
				txtPessoa.DefaultTextControl = txtPessoaDescricao;
				txtPessoa.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
				txtPessoa.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
				txtPessoa.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

				txtEndereco.SetDataColumn(() => entityInstance.Endereco);
				txtNumero.SetDataColumn(() => entityInstance.Numero);
				txtComplemento.SetDataColumn(() => entityInstance.Complemento);

				txtBairro.SetDataColumn(() => entityInstance.Bairro);
				txtBairro.DefaultTextControl = txtBairroDescricao;
				txtBairro.ConsultaUrl = "~/Cadastros/Tabelas/FrmCad_Bairro.aspx";
				txtBairro.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
				txtBairro.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

				txtMunicipio.SetDataColumn(() => entityInstance.Municipio);
				txtMunicipio.DefaultTextControl = txtMunicipioDescricao;
				txtMunicipio.ConsultaUrl = "~/Cadastros/Tabelas/FrmCad_Municipio.aspx";
				txtMunicipio.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
				txtMunicipio.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

				txtCep.SetDataColumn(() => entityInstance.Cep);
				// The added trigger gives the CEP box a clickable icon, and clicking it raises the
				// TriggerClick direct event wired below.
				txtCep.Triggers.Add(new Ext.Net.FieldTrigger { IconCls = "css-class-icon-web" });
				// ParameterMode.Raw makes the string run as JavaScript in the browser, so the
				// parameter carries the box's current client-side value rather than the literal
				// text.
				txtCep.DirectEvents.TriggerClick.ExtraParams.Add(new Ext.Net.Parameter("Value", $"{txtCep.ClientID}.getValue()", Ext.Net.ParameterMode.Raw));
				txtCep.DirectEvents.TriggerClick.Event += btnCEP_Click;

				txtEmail.SetDataColumn(() => entityInstance.Email);
				txtFone.SetDataColumn(() => entityInstance.Fone);
				txtCelular.SetDataColumn(() => entityInstance.Celular);
				txtObservacao.SetDataColumn(() => entityInstance.Observacoes);
				chkInativo.SetDataColumn(() => entityInstance.IsInativo);
			}

			protected void btnCEP_Click(object sender, Ext.Net.DirectEventArgs e)
			{
				try
				{
					// Keeps only digits, so "01310-100" becomes "01310100" before the query.
					string cleanCep = txtCep.Text.OnlyNumericChars();
					CepResult cepResult = CepUtils.ConsultarCep(cleanCep);

					// Only the street is trimmed here; the bairro name is checked with Trim
					// further down.
					var logradouroStr = cepResult.Logradouro.RemoveSpecials().Trim();
					var municipioStr = cepResult.Localidade.RemoveSpecials();
					var bairroStr = cepResult.Bairro.RemoveSpecials();
					var ufStr = cepResult.Uf;

					var municipio = new MunicipioVO();
					// The match must agree on both name and state sigla; the result is tested for
					// null before it is used.
					municipio = municipio.GetEntityByCriteria<MunicipioVO>(() => municipio.Nome == municipioStr, () => municipio.Sigla == ufStr);

					var bairro = new BairroVO();
					// Bairro is matched on name alone, and when several share that name the first
					// is taken.
					var bairrosPesquisa = bairro.GetAll<BairroVO>(() => bairro.Nome == bairroStr);
					// With no match, a non-blank name is stored at once as a new BairroVO through
					// SaveSingleOperation, apart from the form's own save. A blank or
					// whitespace-only name leaves bairro null so the field is left alone.
					if (bairrosPesquisa.Count == 0)
					{
						if (bairroStr.Trim() != "")
						{
							bairro = new BairroVO
							{
								Nome = bairroStr
							};
							bairro.SaveSingleOperation();
						}
						else
						{
							bairro = null;
						}
					}
					else
					{
						bairro = bairrosPesquisa.First();
					}

					// Fields are only overwritten with usable results, so an empty street, a null
					// bairro or an unknown municipality keeps whatever the user already typed.
					if (!string.IsNullOrEmpty(logradouroStr))
					{
						this.txtEndereco.Text = logradouroStr;
					}

					if (bairro != null)
					{
						this.txtBairro.SearchEntity(bairro);
					}

					if (municipio != null)
					{
						this.txtMunicipio.SearchEntity(municipio);
					}
				}
				catch (Exception ex)
				{
					// Failures from the query, string handling or database all land here; the user
					// sees the error and the cursor returns to the CEP field for another try.
					ex.ShowNotificationError();
					this.txtCep.Focus();
				}
			}

		#endregion
	}
}
