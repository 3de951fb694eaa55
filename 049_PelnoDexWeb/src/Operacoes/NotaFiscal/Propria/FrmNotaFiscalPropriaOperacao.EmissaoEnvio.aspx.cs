using Veltatec.Api.Client;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.Domain;
using Veltatec.NFe.Client.Helpers;
using Veltatec.NFe.Client.Servicos;
using Ext.Net;
using PelnoDex.Business.Cadastros.Pessoa;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.Web.Gui.Controls.Operacao.Email;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Relatorios.Operacoes.NotaFiscal;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Utils;
using System;
using System.Security.Cryptography.X509Certificates;
using System.Net.Mail;
using System.Linq.Expressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml;
using PelnoDex.Web.UI.Entity.Extensions;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Propria
{
    public partial class FrmNotaFiscalPropriaOperacao : WPGenerica
    {

		#region ***  Manipuladores de Eventos (Controles)  *********************

		/// <summary>
		/// Confirmar a nota fiscal
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void btnConfirmar_Click(object sender, DirectEventArgs e)
		{
			try
			{
				//*** Confirmar a nota fiscal
				ConfirmarNotaFiscal();

				// The success message is shown before the parent window is closed.
				ControlUtils.ShowMessageBox("Nota fiscal concluída com sucesso.");
				ControlUtils.Call(ControlUtils.GetDestroyParentControl());
			}
			catch (Exception ex)
			{
				// Mostra o erro na tela.
				ControlUtils.ShowMessageBox(ex.Message);
			}
		}

		/// <summary>
		/// Método que envia a geração do XML, o assina e faz o envio do XML da NFe
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void btnGerarAssinarEnviar_Click(object sender, DirectEventArgs e)
		{
			try
			{
				//*** Confirmar a nota fiscal
				ConfirmarNotaFiscal();

				// Instanciando a nota fiscal
				NotaFiscalPropriaVO notaFiscal = this.NotaFiscalPropria;

				// Setando manualmente o objeto regime fiscal, pois caso não seja informado o regime fiscal na tela, é preciso atualizar o regimeFiscal também.
				EfdRegimeFiscalVO regimeFiscal = new EfdRegimeFiscalVO();
				// The regime is always assigned from the field, even when it is empty, so a regime
				// cleared on screen also replaces the one held by the invoice before it is sent.
				notaFiscal.RegimeFiscal = this.txtRegimeFiscal.GetEntity<EfdRegimeFiscalVO>(ExpressionList.New(() => regimeFiscal.Id, () => regimeFiscal.Descricao));

				// Pegando a chave referenciada e atualizando
				notaFiscal.ChaveReferenciada = txtChaveReferenciada.Text;

				// Mandando gerar o nfe
				string pathAplicacao = Server.MapPath("~");
				UsuarioVO usuarioLogado = PageUtils.GetUsuarioLogado(this.Page);
				// This call may change the invoice's key, receipt, protocol, state, reason and
				// dates, so every field below is read only after it returns.
				NotaFiscalPropriaBusiness.GerarAssinarEnviarEnviarEmail(usuarioLogado, pathAplicacao, notaFiscal);

				// Verificação para bloquear o edit da NFe depois de transmitida (autorizada)
				if (!notaFiscal.NumeroProtocolo.IsEmpty())
					this.BlockEdit(true, false);

				// Verifica se o estado foi para rejeitado, para permitir edição da nota.
				NotaFiscalPropriaEstado estado = this.NotaFiscalPropria.Estado;
				// The state is read after sending. A rejected invoice is unlocked for editing but
				// cannot be started again; it can only be cancelled.
				if (estado == NotaFiscalPropriaEstado.Rejeitada)
				{
					this.BlockEdit(false, false);

					// Desabilita o botão para impedir novo envio de uma nota já rejeitada (apenas pode ser cancelada)
					this.btnIniciarNota.Disabled = true;
				}

				// Permitir baixar o XML enviado para o SEFAZ em qualquer situação, exceto quando autorizada.
				if (estado != NotaFiscalPropriaEstado.Autorizada)
					this.btnBaixarXmlRejeitado.Show();
				else
					this.btnBaixarXmlRejeitado.Hide();

				//*** Setando os valores dos campos
				this.txtChave.Text = notaFiscal.Chave;
				this.txtNumeroRecibo.Text = notaFiscal.NumeroRecibo;
				this.txtNumeroProtocolo.Text = notaFiscal.NumeroProtocolo;
				this.txtNumeroProtocoloCancelamento.Text = notaFiscal.NumeroProtocoloCancelamento;
				this.txtEstado.Text = estado.Description();
				// The reason is shown as HTML, so line breaks are turned into <br /> tags to keep
				// them visible.
				this.txtMotivo.Html = notaFiscal.Motivo.Replace("\n", "<br />");

				// Campos que foram alterados pela SEFAZ
				this.txtDataEmissao.SetTextValue(notaFiscal.DataEmissao);
				// The issue time comes from the same DataEmissao value as the issue date, so both
				// fields always match.
				this.txtHoraEmissao.SetTextValue(notaFiscal.DataEmissao.TimeOfDay);
				this.txtDataLancamento.SetTextValue(notaFiscal.DataLancamento);
				this.txtDataSaida.SetTextValue(notaFiscal.DataSaida);
				// The exit time is stored apart from the exit date.
				this.txtHoraSaida.SetTextValue(notaFiscal.HoraSaida.ToTime());
			}
			catch (Exception ex)
			{
				ControlUtils.ShowApplicationError(ex.Message);
			}
		}

		/// <summary>
		/// Envia para as pessoar que devem receber o XML da NF-e
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void btnEnviarEmail_Click(object sender, DirectEventArgs e)
		{
			try
			{
				// Carregar Entidade logada atualmente.
				UsuarioVO usuarioLogado = PageUtils.GetUsuarioLogado(Page);

				// Chamando o método que pega a nota fiscal atual
				this.LoadNotaFiscal();

				// Carregar a conta de envio
				MailMessage mailMessage = NotaFiscalPropriaBusiness.GetNotaMailMessageUc(usuarioLogado, NotaFiscalPropria, true);

				// Preenche parâmetros de email
				EmailOperacaoArgs args = new EmailOperacaoArgs();
				args.From = mailMessage.From.ToString();
				args.To = mailMessage.To;
				args.Subject = mailMessage.Subject;
				// The e-mail editor takes plain text, so the <br /> tags in the body are turned
				// back into line breaks.
				args.Corpo = mailMessage.Body.Replace("<br />", "\n");
				// The menu id and the invoice key tell the e-mail control which operation and
				// which invoice the message belongs to.
				args.Funcao = MenuId.ToInteger();
				args.PrimaryKey = NotaFiscalPropria.PrimaryKey;

				this.ucEmailOperacao.Show(args);
			}
			catch (Exception ex)
			{
				ControlUtils.ShowApplicationError(ex.Message);
			}
		}

		/// <summary>
		/// Envia para o contabilista o XML da NFe
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void btnEnviarEmailContabilista_Click(object sender, DirectEventArgs e)
		{
			try
			{
				// Carregar Usuario logado
				UsuarioVO usuarioLogado = PageUtils.GetUsuarioLogado(Page);

				// Chamando o método que pega a nota fiscal atual
				this.LoadNotaFiscal();

				// Carregar a conta de envio
				MailMessage mailMessage = NotaFiscalPropriaBusiness.GetNotaMailMessageContadorUc(usuarioLogado, NotaFiscalPropria);

				// Preenche parâmetros de email
				EmailOperacaoArgs args = new EmailOperacaoArgs();
				args.From = mailMessage.From.ToString();
				args.To = mailMessage.To;
				args.Subject = mailMessage.Subject;
				// The <br /> tags are turned back into line breaks for the plain-text editor, as
				// in the recipients' e-mail.
				args.Corpo = mailMessage.Body.Replace("<br />", "\n");
				args.Funcao = MenuId.ToInteger();
				args.PrimaryKey = NotaFiscalPropria.PrimaryKey;

				this.ucEmailOperacao.Show(args);
			}
			catch (Exception ex)
			{
				ControlUtils.ShowApplicationError(ex.Message);
			}
		}

		/// <summary>
		/// Método para mandar imprimir o DANFE
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void btnImprimirDanfe_Click(object sender, DirectEventArgs e)
		{
			try
			{
				if (NotaFiscalPropria == null)
					NotaFiscalPropria = new NotaFiscalPropriaVO();

				// Chamando o método que pega a nota fiscal atual
				LoadNotaFiscal();

				using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
				{
					// Tratando a impressão de NFC-e (modelo 65)
					if (NotaFiscalPropria.Modelo.Id == "65")
					{
						string csrToken = PreferenciaEmpresaEFDBusiness.GetToken(entityManager, this.NotaFiscalPropria.Empresa);
						string csr = PreferenciaEmpresaEFDBusiness.GetCSC(entityManager, this.NotaFiscalPropria.Empresa);
						// Any "parent." prefix is removed before one is added, so the target
						// always starts with exactly one "parent.".
						NotaFiscalPropriaReportUtils.PrintDanfeNFCe(this.Page, "parent." + this.TabId.Replace("parent.", ""), this.NotaFiscalPropria, csrToken, csr);
					}
					else
					{
						NotaFiscalPropriaReportUtils.PrintDANFE(this.Page, "parent." + this.TabId.Replace("parent.", ""), this.NotaFiscalPropria);
					}
				}
			}
			catch (Exception ex)
			{
				ControlUtils.ShowApplicationError(ex.Message);
			}
		}

		/// <summary>
		/// Envia para à SEFAZ a solicitação de XML da NFe
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void btnBaixarXml_Click(object sender, DirectEventArgs e)
		{
			try
			{
				this.BaixarXml();
			}
			catch (Exception ex)
			{
				ControlUtils.ShowNotificationError(ex, null);
			}
		}

		/// <summary>
		/// Baixa o XML da NFe enviado à SEFAZ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void btnBaixarXmlRejeitado_Click(object sender, DirectEventArgs e)
		{
			try
			{
				this.BaixarXml(rejeitado: true);
			}
			catch (Exception ex)
			{
				ControlUtils.ShowNotificationError(ex, null);
			}
		}

		private void BaixarXml(bool rejeitado = false)
		{
			// A new instance is used when no invoice is loaded, so FillEntity always has an object
			// to fill from the hidden key.
			NotaFiscalPropriaVO notaFiscalPropria = NotaFiscalPropria ?? new NotaFiscalPropriaVO();

			// Carregar Nota fiscal da tela diretamente do banco de dados
			notaFiscalPropria = EntityUtils.FillEntity(notaFiscalPropria, hiddenNotaPrimaryKey.StatelessValue.FormatString(),
				ExpressionList.New(() => notaFiscalPropria.Chave,
				() => notaFiscalPropria.XmlProcesso,
				() => notaFiscalPropria.NumeroProtocolo,
				() => notaFiscalPropria.Xml));


			// Capturar o XML da nota.
			string xmlToWrite;

			if (!rejeitado)
			{
				// Only an invoice with a protocol has an authorised XML to download.
				if (notaFiscalPropria.NumeroProtocolo.IsEmpty())
					throw new Exception("Não é possível baixar o XML de uma nota não protocolada.");

				// Se o XML ProcNFe estiver vazio, tenta-se baixar para poder gerar para salvá-lo posteriormente.
				if (notaFiscalPropria.XmlProcesso.IsEmpty())
				{
					var empresaVW = PageUtils.GetEmpresaVWLogada(this);

					using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
					{
						try
						{
							// Saving XmlProcesso happens inside a transaction. Any failure,
							// including a missing certificate, rolls it back and passes the error
							// to the click handler.
							entityManager.BeginTransaction();

							// Pegar o numero de série do certificado e buscar o X509Certificate
							string numeroSerie = PreferenciaEmpresaEFDBusiness.GetCertificadoDigitalSerialNFe(entityManager, (EmpresaVO)empresaVW);
							// The signing certificate is found by the serial number stored in the
							// company's preferences; if none is found, the download stops with an
							// error.
							X509Certificate2 certificado = SignUtils.FindCertificateBySerialNumber(numeroSerie, false, true);
							if (certificado == null)
								throw new Exception("Certificado '" + numeroSerie + "' inválido.");

							// The invoice is filled again through this manager so the service gets
							// its full data, not only the four fields loaded above.
							notaFiscalPropria = EntityUtils.FillEntity(notaFiscalPropria, entityManager);

							// Capturando as informações necessárias para enviar para a sefaz
							int pacoteLiberacao = PreferenciaEmpresaEFDBusiness.GetPacoteLiberacaoNFe(entityManager, (EmpresaVO)empresaVW);
							int ambiente = PreferenciaEmpresaEFDBusiness.GetAmbienteNFe(entityManager, (EmpresaVO)empresaVW);
							PessoaEnderecoVO pessoaEnderecoVO = PessoaBusiness.GetEnderecoPadrao(((EmpresaVO)empresaVW).PessoaJuridica.Pessoa);
							string ufSigla = pessoaEnderecoVO.Municipio.UF.Sigla;

							string pathAplicacao = Server.MapPath("~");
							var gerarLog = PreferenciaEmpresaEFDBusiness.IsGerarArquivoLogServicoNFe(entityManager, (EmpresaVO)empresaVW);
							var servico = SefazServicoFactory.CreateService(pacoteLiberacao, ambiente, ufSigla, pathAplicacao, gerarLog);
							// The null-conditional leaves XmlProcesso null when no document comes
							// back; the check after this block then reports it as not generated.
							notaFiscalPropria.XmlProcesso = NFeProcXmlHelper.GerarNFeProcXml(servico, notaFiscalPropria.Chave, notaFiscalPropria.Xml, certificado)?.OuterXml;
							// Only XmlProcesso is saved, so the next download reads it from the
							// database and does not call the tax authority again.
							entityManager.Save(notaFiscalPropria, () => notaFiscalPropria.XmlProcesso);
							entityManager.CommitTransaction();
						}
						catch
						{
							entityManager.RollbackTransaction();
							throw;
						}
					}
				}

				// This is checked again because the attempt above may not have produced the
				// processed XML.
				if (notaFiscalPropria.XmlProcesso.IsEmpty())
					throw new Exception("O XML desta nota ainda não foi gerado.");

				xmlToWrite = notaFiscalPropria.XmlProcesso;
			}
			else
			{
				// The XML that was sent is offered in every state except authorised, even when it
				// was rejected, so only an empty XML is refused here.
				if (notaFiscalPropria.Xml.IsEmpty())
					throw new Exception("O XML desta nota ainda não foi gerado.");

				xmlToWrite = notaFiscalPropria.Xml;
			}

			// Escrever o XML diretamente na tela
			Response.Clear();
			// All content and headers are cleared so the file holds only the XML and not any part
			// of the page.
			Response.ClearContent();
			Response.ClearHeaders();
			Response.ContentType = "text/plain";
			// The file is named after the access key, for example "<key>.xml".
			Response.AddHeader("Content-Disposition", string.Format("attachment;filename=\"{0}.xml\"", notaFiscalPropria.Chave));
			Response.Write(XmlUtils.PrintXML(xmlToWrite));
			// Ending the response stops the page from writing anything after the XML.
			Response.End();
		}
		#endregion ************* FIM Eventos Controles **********

		#region ***  Métodos  **********************************

		/// <summary>
		/// Evento acionado quando dá o Create do controle GridPanel
		/// </summary>
		private void gridProdutos_PrepareGridFilters()
		{
			NotaFiscalPropriaItemVW entityInstance = new NotaFiscalPropriaItemVW();

			// Mudança: Verifica se é Alteração, para atualizar o filtro que depende do NotaFiscalPropria
			if (!hiddenNotaPrimaryKey.StatelessValue.FormatString().IsEmpty())
			{
				// A new instance keyed by the hidden primary key supplies the company, model,
				// series and number used to filter the items grid.
				NotaFiscalPropria = new NotaFiscalPropriaVO();
				NotaFiscalPropria.SetPrimaryKey(hiddenNotaPrimaryKey.StatelessValue.FormatString());

				// These four values together pick out one invoice, so the grid lists only that
				// invoice's items.
				gridProdutos.AddPreFilter(() => entityInstance.NotaFiscalPropria.Empresa.Id, NotaFiscalPropria.Empresa.Id, true);
				gridProdutos.AddPreFilter(() => entityInstance.NotaFiscalPropria.Modelo.Id, NotaFiscalPropria.Modelo.Id, true);
				gridProdutos.AddPreFilter(() => entityInstance.NotaFiscalPropria.Serie, NotaFiscalPropria.Serie, true);
				gridProdutos.AddPreFilter(() => entityInstance.NotaFiscalPropria.Numero, NotaFiscalPropria.Numero, true);
			}
		}
		#endregion **************** FIM Métodos *****************
	}
}
