/*
 * Shows backup records in a paged grid and acts on the selected row. Page_Load wires the grid's
 * setup and filter events and adds the action menu items, each bound to a server direct event or,
 * for generating a backup, to a browser-side yes/no prompt. The upload actions reload the selected
 * backup, accept only the Finalizado or FinalizadoParcialmente states, and look up uploads still
 * in progress. They then either start the upload at once or ask whether to cancel those first; the
 * answer returns through ConfirmarRetornoUploadGoogleDrive or ConfirmarRetornoUploadMega, which
 * reread the grid selection. Most handlers catch exceptions and show the message to the user.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.Business.Operacoes.Servicos.Backup;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Backup;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Enums.Servico.Backup;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.Util.Google;
using PelnoDex.Web.Util.Mega;
using PelnoDex.Web.Gui.Master.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using Ext.Net;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using System.IO;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Entities.Cadastro;

namespace PelnoDex.Web.Operacoes.Servicos.Backup
{
	public partial class FrmBackupDetalhar : PelnoDex.Web.Gui.Web.Pages.WPGenerica
	{
		#region Propriedades

		/// <summary>
		/// Filled from the "TabId" query string on each load; btnBackupServico_Click prefixes it
		/// with "top." to open the configuration tab in the top window.
		/// </summary>
		public string TabPanelId { get; set; }

		#endregion Propriedades

		/// <summary>
		/// Hides the base Master with a typed cast; running this page under a master of another
		/// type makes the cast throw InvalidCastException.
		/// </summary>
		public new WMGenericDefault Master
		{
			get { return (WMGenericDefault)base.Master; }
		}

		#region Eventos da página

		/// <summary>
		/// Runs on every request, including direct-event requests, so the grid handlers and menu
		/// items are recreated before the server looks up the handler for a clicked item.
		/// </summary>
		protected override void Page_Load(object sender, EventArgs e)
		{
			base.Page_Load(sender, e);

			TabPanelId = Request.QueryString["TabId"];
			// Hands the grid the master of this page's master, not this page's own master.
			gridBackup.Master = Master.Master;

			#region Carregando o grid

			// PrepareGrid builds the entity, paging and columns in gridBackup_FrmLoad;
			// PrepareGridFilters builds the search filters.
			gridBackup.PrepareGrid += gridBackup_FrmLoad;
			gridBackup.PrepareGridFilters += gridBackup_PrepareGridFilters;

			#endregion

			#region Menu de ações

			var _menuBackupLog = new PMenuItem()
			{
				ID = "menuBackupLog",
				IconCls = "css-class-btnDetalhar",
				Text = "Detalhar Logs"
			};
			_menuBackupLog.DirectEvents.Click.Event += backupLog_DirectClick;
			gridBackup.AddMenuItemAcoes(_menuBackupLog);

			var _menuUploadDetalhar = new PMenuItem()
			{
				ID = "menuUploadDetalhar",
				IconCls = "css-class-lancar-nota-fiscal",
				Text = "Detalhar Upload"
			};
			_menuUploadDetalhar.DirectEvents.Click.Event += uploadDetalhar_DirectClick;
			gridBackup.AddMenuItemAcoes(_menuUploadDetalhar);

			var _menuGerarBackup = new PMenuItem()
			{
				ID = "menuGerarBackup",
				IconCls = "css-class-icon-Play",
				Text = "Gerar Backup"
			};
			// Uses a client listener instead of a direct event, so the confirmation runs in the
			// browser and only its answer reaches menuGerarBackup_Click. That is why that method
			// carries DirectMethod and takes a bool.
			_menuGerarBackup.Listeners.Click.Handler +=
				MessageUtils.ConfirmYesNoConfigure("Atenção", "Esse processo pode levar alguns minutos. Deseja continuar?",
					menuGerarBackup_Click);
			gridBackup.AddMenuItemAcoes(_menuGerarBackup);

			var _menuBackupUploadGoogle = new PMenuItem()
			{
				ID = "menuBackupUploadGoogle",
				IconCls = "css-class-icon-file",
				Text = "Realizar Upload para o Google Drive"
			};
			_menuBackupUploadGoogle.DirectEvents.Click.IsUpload = true;
			_menuBackupUploadGoogle.DirectEvents.Click.Event += menuBackupUploadGoogleDrive_Click;
			gridBackup.AddMenuItemAcoes(_menuBackupUploadGoogle);

			var _menuBackupUploadMega = new PMenuItem()
			{
				ID = "menuBackupUploadMega",
				IconCls = "css-class-icon-file",
				Text = "Realizar Upload para o Mega"
			};
			_menuBackupUploadMega.DirectEvents.Click.IsUpload = true;
			_menuBackupUploadMega.DirectEvents.Click.Event += menuBackupUploadMega_Click;
			gridBackup.AddMenuItemAcoes(_menuBackupUploadMega);

			var _btnBaixarBackup = new PMenuItem()
			{
				ID = "menuBaixarBackup",
				IconCls = "css-class-icon-Download",
				Text = "Baixar Backup"
			};
			// IsUpload sends the request as a form post rather than an AJAX call. The TransmitFile
			// response in menuBaixarBackup_Click needs this to reach the browser as a file
			// download.
			_btnBaixarBackup.DirectEvents.Click.IsUpload = true;
			_btnBaixarBackup.DirectEvents.Click.Event += menuBaixarBackup_Click;
			gridBackup.AddMenuItemAcoes(_btnBaixarBackup);

			var _btnBackupServico = new PMenuItem()
			{
				ID = "menuBackupServico",
				IconCls = "css-class-iconAcoes",
				Text = "Configurações"
			};
			_btnBackupServico.DirectEvents.Click.IsUpload = true;
			_btnBackupServico.DirectEvents.Click.Event += btnBackupServico_Click;
			gridBackup.AddMenuItemAcoes(_btnBackupServico);

			#endregion
		}

		#endregion

		#region Eventos de Menu

		protected void btnBackupServico_Click(object sender, DirectEventArgs e)
		{
			try
			{
				// Resolves the configuration page by its virtual path in Repository.Paginas; the
				// TabId and MenuId of this page are carried over in its query string.
				var _pageVO = Repository.Paginas[@"~/Operacoes/Servicos/Backup/FrmBackupServico.aspx"];
				ControlUtils.ShowTabCadOperacao("top." + TabPanelId, "Serviço de Backup", "Serviço de Backup", Page, string.Format("{0}?&TabId={1}&MenuId={2}", _pageVO.Url, TabPanelId, MenuId), true);
			}
			catch (Exception ex)
			{
				ControlUtils.ShowApplicationError(ex.Message);
			}
		}

		/// <summary>
		/// Called from the browser prompt set up in Page_Load; false means the user chose No and
		/// nothing is done. The first automatic-backup configuration returned is passed to
		/// BackupUtils.RealizarBackup even if the query finds none. The grid is reloaded before the
		/// returned text is shown, so the new row is listed.
		/// </summary>
		[DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Servicos.Backup")]
		public void menuGerarBackup_Click(bool @result)
		{
			try
			{
				if (!@result) return;
				var backupServico = new BackupServicoAutomaticoVO();

				backupServico = EntityUtils.GetAll<BackupServicoAutomaticoVO>(
					backupServico,
					BackupBusiness.BackupServicoAutomaticoExpressionList,
					1)
					.FirstOrDefault();

				UsuarioVO _usuario = PageUtils.GetUsuarioLogado(Page);

				var retorno = BackupUtils.RealizarBackup(_usuario, backupServico, false, false);

				gridBackup.ReloadGrid();

				ControlUtils.ShowMessageBox(retorno);
			}
			catch (Exception e)
			{
				// On failure the grid is still reloaded so any record the failed run left behind
				// becomes visible, then the error text is shown.
				try
				{
					gridBackup.ReloadGrid();
				}
				catch
				{
					ControlUtils.ShowApplicationError(e.Message);
				}
				ControlUtils.ShowApplicationError(e.Message);
			}
		}

		private void menuBackupUploadGoogleDrive_Click(object sender, DirectEventArgs e)
		{
			try
			{
				// The cast gives null when the grid's first selection model is not row-based, and
				// SelectedRow is null when nothing is selected; both cases fall to the "Selecione"
				// message.
				var _row = gridBackup.GridPanel.SelectionModel[0] as RowSelectionModel;

				if (_row != null && _row.SelectedRow != null)
				{
					var _backup = new BackupVO();

					// Reloads the backup by the selected record id, filling only the listed
					// properties, instead of trusting the grid's row data.
					_backup = EntityUtils.FillEntity(_backup, _row.SelectedRecordID,
						ExpressionList.New(
						() => _backup.Id,
						() => _backup.NomeDoArquivo,
						() => _backup.PastasArquivo,
						() => _backup.Estado,
						() => _backup.DataHora));

					try
					{
						if (_backup.Estado == BackupEstadoEnum.Finalizado || _backup.Estado == BackupEstadoEnum.FinalizadoParcialmente)
						{

							// The lookup filters only by state, so an upload in progress for any
							// backup, not just this one, triggers the question.
							var uploadsEmAndamento = UploadEmAndamento();

							if (uploadsEmAndamento.Any())
							{
								// BlockScreen keeps the page blocked while the question is open;
								// ConfirmarRetornoUploadGoogleDrive unblocks it whichever answer
								// is given.
								MessageUtils.ConfirmYesNo("Upload em andamento", "Existem outro(s) upload(s) em andamento, deseja cancelar eles e iniciar um novo?",
									ConfirmarRetornoUploadGoogleDrive,
									MessageBox.Icon.QUESTION,
									ExtHelper.BlockScreen());
							}
							else
							{
								RealizarUploadGoogleDrive();
							}
						}
						else
						{
							ControlUtils.ShowApplicationError(
								"Só é possível realizar uploads de backups com o estado Finalizado ou Finalizado Parcialmente.");
						}
					}
					catch (GoogleAuthenticationException)
					{
					}
					catch (Exception ex)
					{
						// Any other failure stores IsUploadRealizado as false for this backup
						// before showing the error.
						BackupUtils.SalvarIsUploadRealizado(_backup, false);
						ControlUtils.ShowApplicationError(ex.Message);
					}
				}
				else
				{
					ControlUtils.ShowApplicationError("Selecione um Backup para realizar o Upload.");
				}
			}
			catch (Exception ex)
			{
				ControlUtils.ShowApplicationError(ex.Message);
			}

		}

		/// <summary>
		/// Same flow as the Google Drive handler, but the confirmation returns through
		/// ConfirmarRetornoUploadMega and the upload runs through RealizarUploadMega.
		/// </summary>
		public void menuBackupUploadMega_Click(object sender, DirectEventArgs e)
		{
			try
			{
				var _row = gridBackup.GridPanel.SelectionModel[0] as RowSelectionModel;

				if (_row != null && _row.SelectedRow != null)
				{
					var _backup = new BackupVO();

					_backup = EntityUtils.FillEntity(_backup, _row.SelectedRecordID,
						ExpressionList.New(
						() => _backup.Id,
						() => _backup.NomeDoArquivo,
						() => _backup.PastasArquivo,
						() => _backup.Estado,
						() => _backup.DataHora));

					try
					{
						if (_backup.Estado == BackupEstadoEnum.Finalizado || _backup.Estado == BackupEstadoEnum.FinalizadoParcialmente)
						{

							var uploadsEmAndamento = UploadEmAndamento();

							if (uploadsEmAndamento.Any())
							{
								MessageUtils.ConfirmYesNo("Upload em andamento", "Existem outro(s) upload(s) em andamento, deseja cancelar eles e iniciar um novo?",
									ConfirmarRetornoUploadMega,
									MessageBox.Icon.QUESTION,
									ExtHelper.BlockScreen());
							}
							else
							{
								RealizarUploadMega();
							}
						}
						else
						{
							ControlUtils.ShowApplicationError(
								"Só é possível realizar uploads de backups com o estado Finalizado ou Finalizado Parcialmente.");
						}
					}
					catch (GoogleAuthenticationException)
					{
					}
					catch (Exception ex)
					{
						BackupUtils.SalvarIsUploadRealizado(_backup, false);
						ControlUtils.ShowApplicationError(ex.Message);
					}
				}
				else
				{
					ControlUtils.ShowApplicationError("Selecione um Backup para realizar o Upload.");
				}
			}
			catch (Exception ex)
			{
				ControlUtils.ShowApplicationError(ex.Message);
			}
		}

		/// <summary>
		/// Streams the selected backup file to the browser. GetSelectedEntity returns null when no
		/// row is selected, and only finished or partly finished backups may be downloaded.
		/// </summary>
		private void menuBaixarBackup_Click(object sender, DirectEventArgs e)
		{
			try
			{
				var _backup = gridBackup.GetSelectedEntity<BackupVO>();

				if (_backup != null)
				{

					if (_backup.Estado.Equals(BackupEstadoEnum.FinalizadoParcialmente) || _backup.Estado.Equals(BackupEstadoEnum.Finalizado))
					{

						string _arquivo = _backup.NomeDoArquivo;
						// Each folder returned for the backup is tried in turn, and the path is
						// built by plain concatenation. Each folder string therefore has to end
						// with a directory separator; otherwise File.Exists never matches.
						var pastasExistentes = BackupBusiness.GetPastasExistentes(_backup);

						// Set when some folder held the file; if it stays false after the loop,
						// the not-found message is shown.
						var teste = false;

						foreach (string pasta in pastasExistentes)
						{
							if (System.IO.File.Exists(pasta + _arquivo))
							{
								Response.Clear();
								Response.ClearHeaders();
								Response.ClearContent();
								// The octet-stream type plus an attachment disposition with the
								// quoted file name makes the browser save the file under that
								// name.
								Response.ContentType = "application/octet-stream";
								Response.AddHeader("content-disposition",
								string.Format("attachment;filename=\"{0}\"", _arquivo));
								Response.TransmitFile(pasta + _arquivo);
								Response.End();
								teste = true;
							}
						}

						if (!teste)
						{
							ControlUtils.ShowMessageBox("Não foi possível encontrar o arquivo desse Backup.");
						}
					}
					else
					{
						ControlUtils.ShowMessageBox(
							"Só é possível fazer o download de arquivos com o estado Finalizado ou Finalizado Parcialmente.");
					}
				}
				else
				{
					ControlUtils.ShowMessageBox("Selecione um Backup.");
				}

			}
			catch (Exception ex)
			{
				ControlUtils.ShowApplicationError(ex.Message);
			}
		}

		/// <summary>
		/// Opens the upload detail page for one backup. Selecting zero or several rows throws, so
		/// the shared catch shows the message. The selected record id is encrypted before it goes
		/// into the PrimaryKey query parameter, and the tab opens in the grid's own tab panel.
		/// </summary>
		protected void uploadDetalhar_DirectClick(object sender, DirectEventArgs e)
		{
			try
			{
				var _row = gridBackup.GridPanel.SelectionModel[0] as RowSelectionModel;

				if (gridBackup.GetSelectedCount != 1)
				{
					throw new Exception("É necessário selecionar apenas uma linha do grid!");
				}

				var _pageVO = Repository.Paginas[@"~/Operacoes/Servicos/Backup/FrmUploadDetalhar.aspx"];

				ControlUtils.ShowTabCadOperacao(gridBackup.TabPanel.ClientID, null, "Detalhar Uploads", Page, string.Format("{0}?PrimaryKey={1}&TabId={2}&MenuId={3}", _pageVO.Url, EncryptUtils.Encrypt(_row.SelectedRecordID), gridBackup.TabPanel.ClientID, MenuId), true);
			}
			catch (Exception ex)
			{
				ControlUtils.ShowApplicationError(ex.Message);
			}
		}

		/// <summary>
		/// Same as uploadDetalhar_DirectClick, but it opens the backup log page.
		/// </summary>
		protected void backupLog_DirectClick(object sender, DirectEventArgs e)
		{
			try
			{
				var _row = gridBackup.GridPanel.SelectionModel[0] as RowSelectionModel;

				if (gridBackup.GetSelectedCount != 1)
				{
					throw new Exception("É necessário selecionar apenas uma linha do grid!");
				}

				var _pageVO = Repository.Paginas[@"~/Operacoes/Servicos/Backup/FrmBackupLog.aspx"];

				ControlUtils.ShowTabCadOperacao(gridBackup.TabPanel.ClientID, null, "Detalhar Logs", Page, string.Format("{0}?PrimaryKey={1}&TabId={2}&MenuId={3}", _pageVO.Url, EncryptUtils.Encrypt(_row.SelectedRecordID), gridBackup.TabPanel.ClientID, MenuId), true);
			}
			catch (Exception ex)
			{
				ControlUtils.ShowApplicationError(ex.Message);
			}
		}

		#endregion

		#region Direct methods

		/// <summary>
		/// Answer to the "upload in progress" question. Yes cancels every in-progress upload and
		/// then uploads the backup still selected in the grid. Either answer ends by unblocking the
		/// screen that was blocked when the question was shown.
		/// </summary>
		[DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Servicos.Backup")]
		public void ConfirmarRetornoUploadGoogleDrive(bool value)
		{
			if (value)
			{
				CancelarUploadEmAndamento();

				RealizarUploadGoogleDrive();
			}
			ControlUtils.Call(ExtHelper.UnblockScreen());
		}

		[DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Servicos.Backup")]
		public void ConfirmarRetornoUploadMega(bool value)
		{
			if (value)
			{
				CancelarUploadEmAndamento();

				RealizarUploadMega();
			}
			ControlUtils.Call(ExtHelper.UnblockScreen());
		}
		#endregion

		#region Utilizados pelo direct method

		/// <summary>
		/// Called only after the caller has checked that a row is selected and the state allows
		/// upload, so the row cast and selection are used without null checks. IsUploadRealizado is
		/// stored as true as soon as ExecutarUpload returns, and the user is told the upload was
		/// scheduled and to follow it in the upload log.
		/// </summary>
		public void RealizarUploadGoogleDrive()
		{
			try
			{
				RowSelectionModel _row = gridBackup.GridPanel.SelectionModel[0] as RowSelectionModel;

				var _backup = new BackupVO();

				_backup = EntityUtils.FillEntity(_backup, _row.SelectedRecordID,
					ExpressionList.New(
					() => _backup.Id,
					() => _backup.NomeDoArquivo,
					() => _backup.PastasArquivo,
					() => _backup.Estado,
					() => _backup.DataHora));

				UsuarioVO _usuario = PageUtils.GetUsuarioLogado(Page);

				var pastasExistentes = BackupBusiness.GetPastasExistentes(_backup);

				var googleDrive = new GoogleDriveUpload();
				// The Google Drive upload receives the current Request, while the Mega upload
				// receives null in that position.
				googleDrive.ExecutarUpload(_usuario, _backup, pastasExistentes, false, Request);
				BackupUtils.SalvarIsUploadRealizado(_backup, true);

				ControlUtils.ShowMessageBox("Upload agendado com sucesso, confira o log de uploads para acompanhar o progresso.");
			}
			catch (GoogleAuthenticationException)
			{
			}
			catch (Exception ex)
			{
				ControlUtils.ShowMessageBox(ex.Message);
			}
		}
		/// <summary>
		/// Mega counterpart of RealizarUploadGoogleDrive; unlike it, authentication failures are
		/// not caught separately, so every exception is shown as a message.
		/// </summary>
		public void RealizarUploadMega()
		{
			try
			{
				RowSelectionModel _row = gridBackup.GridPanel.SelectionModel[0] as RowSelectionModel;

				var _backup = new BackupVO();

				_backup = EntityUtils.FillEntity(_backup, _row.SelectedRecordID,
					ExpressionList.New(
						() => _backup.Id,
						() => _backup.NomeDoArquivo,
						() => _backup.PastasArquivo,
						() => _backup.Estado,
						() => _backup.DataHora));

				UsuarioVO _usuario = PageUtils.GetUsuarioLogado(Page);

				var pastasExistentes = BackupBusiness.GetPastasExistentes(_backup);

				var mega = new MegaUpload();
				mega.ExecutarUpload(_usuario, _backup, pastasExistentes, false, null);
				BackupUtils.SalvarIsUploadRealizado(_backup, true);

				ControlUtils.ShowMessageBox("Upload agendado com sucesso, confira o log de uploads para acompanhar o progresso.");
			}
			catch (Exception ex)
			{
				ControlUtils.ShowMessageBox(ex.Message);
			}
		}

		/// <summary>
		/// Marks every upload returned by UploadEmAndamento as Cancelado and saves them in one
		/// call. If this fails, only an error is shown, and ConfirmarRetorno still goes on to start
		/// the new upload.
		/// </summary>
		private void CancelarUploadEmAndamento()
		{
			try
			{
				var uploadEmAndamento = UploadEmAndamento();

				var usuario = PageUtils.GetUsuarioLogado(Page);

				var usuarioVO = new UsuarioVO();

				// Reloads the logged-in user's Id and Nome by id; the upload's Usuario reference
				// and the cancellation note both use this reloaded user.
				usuario = EntityUtils.GetEntityByCriteria<UsuarioVO>(
					usuarioVO,
					ExpressionList.New(
						() => usuarioVO.Id,
						() => usuarioVO.Nome),
					DetachedCriteria.New(
						() => usuarioVO.Id == usuario.Id));

				// One timestamp is taken before the loop, so every cancelled upload gets the same
				// DataHora and the same time in its note.
				var now = DateTime.Now;

				foreach (var upload in uploadEmAndamento)
				{
					upload.Usuario = usuario;
					upload.DataHora = now;
					upload.Estado = UploadEstadoEnum.Cancelado;
					upload.Observacao = $"O usuário {usuario.Id} - {usuario.Nome} cancelou esse upload no dia {now}, para realizar outro upload.";
				}
				EntityUtils.SaveEntityCollection(uploadEmAndamento);
			}
			catch (Exception ex)
			{
				ControlUtils.ShowApplicationError($"Erro ao se cancelar upload. Erro: {ex.Message}");
			}
		}

		/// <summary>
		/// Returns uploads in the Iniciando or Realizando state; only the backup id, destination
		/// and file name are loaded.
		/// </summary>
		private IList<UploadVO> UploadEmAndamento()
		{
			var upload = new UploadVO();

			// The two state tests are ORed in a disjunction and added to the criteria's
			// conjunction. There is no filter by backup or user, and an empty list means no upload
			// is in progress.
			var disjunction = new Disjunction();

			disjunction
				.Add(() => upload.Estado == UploadEstadoEnum.Realizando)
				.Add(() => upload.Estado == UploadEstadoEnum.Iniciando);

			var detachedCriteria = DetachedCriteria.New();
			detachedCriteria.Conjunction
				.Add(disjunction);

			var _uploadsEmAndamento =
				EntityUtils.GetAll<UploadVO>(
					upload,
					ExpressionList.New(
						() => upload.Backup.Id,
						() => upload.Destino,
						() => upload.NomeDoArquivo),
					detachedCriteria);

			return _uploadsEmAndamento;
		}

		#endregion

		#region Grid

		private void gridBackup_PrepareGridFilters()
		{
			try
			{
				var entityInstance = new BackupVO();

				// Starts the filter set for BackupVO, then adds filters for code, date, folder and
				// state, with the labels shown to the user.
				gridBackup.GridPanel.InitFilters(entityInstance, false, false, false);

				gridBackup.GridPanel.AddFilter(() => entityInstance.Id, "Código", true);
				gridBackup.GridPanel.AddFilter(() => entityInstance.DataHora, "Data", true);
				gridBackup.GridPanel.AddFilter(() => entityInstance.Pastas, "Pasta", true);
				gridBackup.GridPanel.AddFilter(() => entityInstance.Estado, "Estado", true);
			}
			catch (Exception ex)
			{
				ControlUtils.ShowApplicationError(ex.Message);
			}
		}

		/// <summary>
		/// Configures the grid for BackupVO with 100 rows per page, ordered by Id descending so the
		/// newest backups come first. All six columns are added with Sortable false, so users
		/// cannot re-sort them.
		/// </summary>
		private void gridBackup_FrmLoad(ConsultaEventArgs args)
		{
			var entityInstance = new PelnoDex.Domain.Entities.Operacao.Backup.BackupVO();

			args.GridPanel.SearchConfig.EntityInstance = entityInstance;
			args.GridPanel.EntityType = entityInstance.GetType();
			args.GridPanel.HasPagination = true;
			args.GridPanel.PageSize = 100;
			args.GridPanel.SearchConfig.Order =
			OrderByDesc.NewList
			(
				() => entityInstance.Id
			);
			ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new ColumnMetaData()
			{
				Sortable = false,
				Header = "Código",
				Fixed = true,
				Width = 70,
				Alignment = Alignment.Center,
				Renderer = new TextRenderer()
			});
			ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Pastas, new ColumnMetaData()
			{
				Sortable = false,
				Header = "Pasta",
				Width = 40,
				Alignment = Alignment.Center,
				Renderer = new TextRenderer()
			});
			// GreenCheck draws a check mark from the cell value cast to bool; the same renderer is
			// used for the upload flag below.
			ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.IsBackupAutomatico, new ColumnMetaData()
			{
				Sortable = false,
				Header = "Backup Automático?",
				Fixed = true,
				Width = 150,
				Renderer = RendererUtils.GreenCheck(x => (bool)x)
			});
			ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.IsUploadRealizado, new ColumnMetaData()
			{
				Sortable = false,
				Header = "Upload Realizado?",
				Fixed = true,
				Width = 150,
				Renderer = RendererUtils.GreenCheck(x => (bool)x)
			});
			ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataHora, new ColumnMetaData()
			{
				Sortable = false,
				Header = "Data/Hora",
				Fixed = true,
				Width = 150,
				Alignment = Alignment.Center,
				Renderer = new TextRenderer()
			});
			// EnumRenderer shows the BackupEstadoEnum value that the download and upload actions
			// check.
			ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Estado, new ColumnMetaData()
			{

				Sortable = false,
				Header = "Estado",
				Fixed = true,
				Width = 150,
				Alignment = Alignment.Center,
				Renderer = new EnumRenderer()
			});
		}

		#endregion
	}
}
