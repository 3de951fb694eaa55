/*
 * Page that writes one OperadorCargaPdvVO per operator listed by OperadorPdvVW, carrying the three
 * checkbox choices. On the first load it may embed a scale-file settings page, depending on the
 * logged company's preference. The query string decides the back button's client script.
 */
using System;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Delegates;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Entities.PDV;
using Veltatec.Domain.Contracts.Contracts;
using Ext.Net;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Core;

namespace PelnoDex.Web.Cadastros.PDV
{
	public partial class FrmEnviarCargaOperacao : WPGenerica
	{
		/// <summary>
		/// Holds the decrypted ParentButton query value; it stays null when the parameter is
		/// absent.
		/// </summary>
		public string ParentButton { get; set; }

		protected override void Page_Load(object sender, EventArgs e)
		{
			base.Page_Load(sender, e);

			try
			{
				// Back-button script is added only when the query string has parameters: with
				// ParentButton it hides the parent control, then clicks that button; otherwise it
				// destroys the parent control.
				if (this.Page.Request.QueryString.Count > 0)
				{
					var querystringParams = this.Page.Request.QueryString;

					if (querystringParams["ParentButton"] != null)
					{
						ParentButton = Veltatec.Base.Utils.EncryptUtils.Decrypt(querystringParams["ParentButton"]);
						this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetHideParentControl("");
						this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetParentButtonClick(ParentButton);
					}
					else
					{
						this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");
					}
				}

				if (!IsPostBack)
				{
                    EmpresaVO empresaVO = PageUtils.GetEmpresaLogada(Page);

                    bool exibirBalanca = PreferenciaEmpresaEstoqueBusiness.IsExibirOpcoesBalancaAoEnviarCargaPDV(empresaVO);

                    if (exibirBalanca)
                    {
                        // The settings page URL comes from the entry stored under key 365 and is
                        // merged into panelBalanca, with a mask shown while it loads.
                        PageVO paginaVO = Repository.PaginasById[365];
                        panelBalanca.LoadContent(new LoadConfig
                        {
                            Mode = LoadMode.Merge,
                            Url = paginaVO.Url,
                            MaskMsg = "Carregando configurações de geração de arquivos de balança...",
                            ShowMask = true
                        });
                    }
                }
			}
			catch (Exception ex)
			{
				// Only the message is shown; decrypt, preference and loading failures all end up
				// here.
				ControlUtils.ShowApplicationError(ex.Message);
			}
		}

		protected void btnConfirmar_Click(object sender, DirectEventArgs e)
		{
			try
			{
				using (IEntityManager manager = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PelnoDexEntity)))
				{
					try
					{
                    // DeleteAll and every Save share one transaction, so after a rollback the
                    // earlier records stay as they were.
                    manager.BeginTransaction();

                    OperadorCargaPdvVO filtro = new OperadorCargaPdvVO();
                    manager.DeleteAll(filtro);

					OperadorPdvVW vw = new OperadorPdvVW();
					var operadores = manager.GetAllList(vw);

					foreach (OperadorPdvVW operador in operadores)
					{
                        // One new instance per operator, with the user referenced by id only.
                        // Three operators give three records with identical flag values.
                        filtro = new OperadorCargaPdvVO();
                        
                        UsuarioVO usuarioRef = new UsuarioVO();
                        usuarioRef.SetEntityId(operador.UsuarioId);
                        filtro.Usuario = usuarioRef;

                        filtro.Produtos = chkProdutos.Checked;
                        filtro.Clientes = chkClientes.Checked;
                        filtro.Configuracoes = chkConfiguracoes.Checked;

                        manager.Save(filtro);
                    }

					manager.CommitTransaction();

					ControlUtils.ShowMessageBox("Envio de carga registrado.");
					ControlUtils.Call(ControlUtils.GetDestroyParentControl(""));
					}
					catch
					{
						// Rolls back and rethrows so the outer catch shows the error; the using
						// block then disposes the manager.
						manager.RollbackTransaction();
						throw;
					}
				}
			}
			catch (Exception ex)
			{
				ControlUtils.ShowMessageBox(ex);
			}
		}

		new public WMGenericBase Master { get { return base.Master as WMGenericBase; } }
	}
}
