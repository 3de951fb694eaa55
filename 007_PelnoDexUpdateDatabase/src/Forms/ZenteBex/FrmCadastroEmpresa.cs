/*
 * Registers a company from an encrypted contract file, and only when the file matches the CNPJ the
 * operator typed and this machine's disk serial. The operator picks the file through a dialog and
 * presses the confirm button. The handler then decrypts and deserializes the contract, runs the
 * CNPJ and serial checks, and writes everything in one transaction. It finds or creates the
 * company with its person records, then its phone, its address and neighborhood, and an access
 * link for a fixed user login. Validation failures are shown as warnings, and any other error as
 * an error dialog.
 */
using System;

	using System.Collections.Generic;
	using System.Drawing;
	using System.Windows.Forms;

	using Veltatec.Base;
	using Veltatec.Base.Enums;
	using Veltatec.Base.Utils;
	using Veltatec.Base.Validators;
	using Veltatec.Data;
	using Veltatec.Data.Framework.Criteria;
	using Veltatec.Data.Framework.Manager;
	using Veltatec.Data.Utils;
	using Veltatec.Util.Lib.Windows.Controls;
	using PelnoDex.Business.Operacoes.Calsalio;
	using PelnoDex.Core.Schema;
	using PelnoDex.Domain.Contracts;
	using PelnoDex.Domain.Entities.Cadastro.Pessoa;
	using PelnoDex.Domain.Entities.Cadastro.Seguranca;
	using PelnoDex.Domain.Entities.Cadastro.Tabelas;
	using PelnoDex.Domain.Entities.Sistema.Usuario;
	using PelnoDex.Update.Database.Forms.Generic;

	namespace PelnoDex.Update.Database.Forms.ZenteBex
	{
		public class FrmCadastroEmpresa : FrmGeneric
		{
			private Label lblCNPJ;
			private PTextBox txtCNPJ;
			private Label lblContrato;
			private PTextBox txtContrato;
			private Button btnFechar;
			private Button btnConfirmar;
			private Label lblTopo;
			private Button btnContrato;
			private Label label1;
			private PTextBox txtHardDriveSerial;
			private TableLayoutPanel pnlLayout;
			private FlowLayoutPanel pnlBotoes;
			private TableLayoutPanel tableLayoutPanel1;
			private System.ComponentModel.IContainer components = null;
		
			/// <summary>
			/// Builds the controls first, so the read-only serial box exists before the disk serial
			/// is written into it.
			/// </summary>
			public FrmCadastroEmpresa()
			{
				InitializeComponent();

				Control.CheckForIllegalCrossThreadCalls = false;

				txtHardDriveSerial.Text = ContratoCalsalioBusiness.GetHardDriveSerial(""); 
			}
			
			/// <summary>
			/// Wired to Activated in InitializeComponent, so the CNPJ box gets focus each time the
			/// form becomes active, not only on first show.
			/// </summary>
			private void FrmMain_Activated(object sender, EventArgs e)
			{
				txtCNPJ.Focus();
			}

			#region Events
			private void btnFechar_Click(object sender, System.EventArgs e)
			{
				Close();
			}

			/// <summary>
			/// Only fills the path box; the file is not read until confirmation, so a path typed by
			/// hand works the same way.
			/// </summary>
			private void btnContrato_Click(object sender, EventArgs e)
			{
				OpenFileDialog openFileDialog = new OpenFileDialog();
				openFileDialog.Filter = "Arquivo de Contrato (*.egc)|*.egc";
				openFileDialog.InitialDirectory = Application.ExecutablePath;
				if (openFileDialog.ShowDialog() == DialogResult.OK)
				{
					txtContrato.Text = openFileDialog.FileName;
				}
			}

			/// <summary>
			/// Every check throws InvalidOperationException so the outer catch can show it as a
			/// warning and leave the form open for correction; nothing is written before all checks
			/// pass.
			/// </summary>
			private void btnConfirmar_Click(object sender, EventArgs e)
			{
				try
				{
					Contrato contrato;

					string contratoSerializado;
					// The whole file is read as text and decrypted in one piece; a missing path
					// makes the FileStream throw, which reaches the generic error handler.
					using (System.IO.FileStream stream = new System.IO.FileStream(txtContrato.Text, System.IO.FileMode.Open))
					{
						using (System.IO.StreamReader streamReader = new System.IO.StreamReader(stream))
						{
							contratoSerializado = EncryptUtils.Decrypt(streamReader.ReadToEnd());
						}
					}

					contrato = Contrato.Deserialize(contratoSerializado);

					if (!ValidatorHelper.ValidarCnpj(txtCNPJ.Text))
					{
						throw new InvalidOperationException("CNPJ '" + txtCNPJ.Text + "' inválido.");
					}

					if (!ValidatorHelper.ValidarCnpj(contrato.Empresa.Cnpj))
					{
						throw new InvalidOperationException("CNPJ do contrato '" + contrato.Empresa.Cnpj + "' inválido.");
					}

					// The typed value keeps its mask, so it is reduced to its 14 digits before
					// comparing; the contract's CNPJ is compared as stored, so it only matches
					// when it holds bare digits.
					if (contrato.Empresa.Cnpj != StringUtils.OnlyNumericChars(txtCNPJ.Text))
					{
						throw new InvalidOperationException("CNPJs [" + txtCNPJ.Text + " <-> " + contrato.Empresa.Cnpj + "] divergentes.");
					}

					// Only the machine-side serial is trimmed; the contract value must match it
					// exactly, case and spacing included.
					string serial = ContratoCalsalioBusiness.GetHardDriveSerial(contrato.Empresa.Cnpj).Trim();
					if (serial != contrato.HdSerialNumber)
					{
						throw new InvalidOperationException("Seriais divergentes." + StringUtils.NewLine(1) + 
							"Serial Contrato: " + contrato.HdSerialNumber + " - Serial HD: " + serial);
					}

					using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
					{
						try
						{
							em.BeginTransaction();

							#region Empresa
							EmpresaVO empresa = new EmpresaVO();
							// Looks the company up by CNPJ, so a repeated registration updates the
							// same record instead of adding a second one.
							empresa = EntityUtils.GetEntityByCriteria(em, empresa, DetachedCriteria.New(() => empresa.PessoaJuridica.Pessoa.CpfCnpj == contrato.Empresa.Cnpj));
							
							if (empresa == null)
							{
								empresa = new EmpresaVO();
								empresa.PessoaJuridica = new PessoaJuridicaVO();
								empresa.PessoaJuridica.Pessoa = new PessoaVO();
							}

							// Stores the contract re-serialized and re-encrypted, not the raw file
							// text.
							empresa.Contrato = EncryptUtils.Encrypt(contrato.Serialize());

							empresa.PessoaJuridica.Pessoa.CpfCnpj = contrato.Empresa.Cnpj;
							empresa.PessoaJuridica.Pessoa.NomeRazao = contrato.Empresa.NomeRazao;
							empresa.PessoaJuridica.Pessoa.ApelidoFantasia = contrato.Empresa.ApelidoFantasia;
							empresa.PessoaJuridica.Pessoa.RgIe = contrato.Empresa.RgIe;
							empresa.PessoaJuridica.Pessoa.TipoPessoa = "J";
							empresa.PessoaJuridica.Pessoa.DataInclusao = DateTime.Now;
							empresa.PessoaJuridica.Pessoa.DataAlteracao = DateTime.Now;

							// Saves the person, then the legal-person record, then the company, so
							// each is saved before the record that refers to it.
							em.Save(empresa.PessoaJuridica.Pessoa);
							em.Save(empresa.PessoaJuridica);
							em.Save(empresa);
							#endregion

							#region Empresa - Fone
							PessoaFoneVO empresaFone = new PessoaFoneVO();
							// A new phone is added only when no phone with that number is found;
							// an existing match is left unchanged and not re-linked.
							empresaFone = EntityUtils.GetEntityByCriteria(em, empresaFone, ExpressionList.New(() => empresaFone.Id), DetachedCriteria.New
							(() => empresaFone.Fone == contrato.Empresa.Fone));
							
							if (empresaFone == null)
							{
								empresaFone = new PessoaFoneVO();
								
								empresaFone.Pessoa = empresa.PessoaJuridica.Pessoa;								
								empresaFone.Fone = contrato.Empresa.Fone;								
								
								PessoaFoneTipoVO foneTipo = new PessoaFoneTipoVO();
								// The phone type is fetched by the fixed id 2, as is the address
								// type further down.
								empresaFone.FoneTipo = EntityUtils.GetEntityByCriteria(em, foneTipo, ExpressionList.New(() => foneTipo.Id), DetachedCriteria.New
								(() => foneTipo.Id == 2));
								empresaFone.Padrao = true;
								
								em.Save(empresaFone);
							}
							#endregion

							#region Empresa - Endereco
							PessoaEnderecoVO empresaEndereco = new PessoaEnderecoVO();
							IList<PessoaEnderecoVO> listEmpresaEndereco = em.GetAllList(empresaEndereco, ExpressionList.New
							(() => empresaEndereco.Id), DetachedCriteria.New(() => empresaEndereco.Pessoa.Id == empresa.PessoaJuridica.Pessoa.Id));
							
							// An address is created only when the person has none, so re-running
							// the registration never changes existing addresses.
							if (listEmpresaEndereco.Count == 0)
							{
								empresaEndereco.Cep = StringUtils.Trim(contrato.Empresa.Endereco.CEP);
								empresaEndereco.Descricao = StringUtils.Trim(contrato.Empresa.Endereco.Descricao);
								empresaEndereco.Numero = StringUtils.Trim(contrato.Empresa.Endereco.Numero);
								empresaEndereco.Complemento = StringUtils.Trim(contrato.Empresa.Endereco.Complemento);
								empresaEndereco.Pessoa = empresa.PessoaJuridica.Pessoa;

								MunicipioVO municipio = new MunicipioVO();
								empresaEndereco.Municipio = EntityUtils.GetEntityByCriteria(em, municipio, ExpressionList.New
								(() => municipio.Id), DetachedCriteria.New(() => municipio.Id == contrato.Empresa.Endereco.MunicipioId));

								PessoaEnderecoTipoVO enderecoTipo = new PessoaEnderecoTipoVO();
								empresaEndereco.EnderecoTipo = EntityUtils.GetEntityByCriteria(em, enderecoTipo, ExpressionList.New
								(() => enderecoTipo.Id), DetachedCriteria.New(() => enderecoTipo.Id == 2));

								BairroVO empresaBairro = new BairroVO();
								// The neighborhood is matched by exact name and created when
								// missing, so later registrations can reuse it.
								empresaBairro = EntityUtils.GetEntityByCriteria(em, empresaBairro, ExpressionList.New
								(() => empresaBairro.Id), DetachedCriteria.New(() => empresaBairro.Nome == contrato.Empresa.Endereco.Bairro));
								if (empresaBairro == null)
								{
									empresaBairro = new BairroVO();
									empresaBairro.Nome = StringUtils.Trim(contrato.Empresa.Endereco.Bairro);
									em.Save(empresaBairro);
								}
							
								empresaEndereco.Padrao = true;
								empresaEndereco.Bairro = empresaBairro;
						
								em.Save(empresaEndereco);
							}
							#endregion
						
							#region Usuario - Empresa - Acesso
							UsuarioAcessoEmpresaVO usuarioEmpresaAcesso = new UsuarioAcessoEmpresaVO();
							// The access link is keyed on both the fixed login and this company's
							// id, so each company gets at most one such link.
							usuarioEmpresaAcesso = EntityUtils.GetEntityByCriteria(em, usuarioEmpresaAcesso, ExpressionList.New
							(() => usuarioEmpresaAcesso), DetachedCriteria.New
							(() => usuarioEmpresaAcesso.Usuario.Login == "veltatec", 
							() => usuarioEmpresaAcesso.Empresa.Id == empresa.Id));
							
							if (usuarioEmpresaAcesso == null)
							{
								usuarioEmpresaAcesso = new UsuarioAcessoEmpresaVO();
								
								usuarioEmpresaAcesso.Empresa = empresa;
								
								UsuarioVO usuario = new UsuarioVO();
								usuario = EntityUtils.GetEntityByCriteria(em, usuario, () => usuario.Login == "veltatec");
								usuarioEmpresaAcesso.Usuario = usuario;

								usuarioEmpresaAcesso.Permissao = true;
								
								em.Save(usuarioEmpresaAcesso);
							}
							#endregion
							
							// Commit happens only after every section has saved, so a failure in
							// any section undoes the company record as well.
							em.CommitTransaction(); 
						}
						catch 
						{
							// Rolls back, then rethrows so the outer handlers still report the
							// failure to the user.
							em.RollbackTransaction(); 
							throw;
						}
					}

					// DialogResult is set before Close so the caller can tell success from a plain
					// close.
					DialogResult = DialogResult.OK;
					ShowInformation("Empresa cadastrada com sucesso.");
					Close();
				}
				catch (InvalidOperationException ex)
				{
					ShowWarning(ex.Message);
				}
				catch (Exception ex)
				{
					// Anything other than a validation failure, including file, decryption and
					// database errors, lands here.
					ShowError(ex);
				}
			}
			#endregion

			#region Dispose
			/// <summary>
			/// Releases the designer's component container along with the form.
			/// </summary>
			protected override void Dispose(bool disposing)
			{
				if (disposing && (components != null))
				{
					components.Dispose();
				}
				base.Dispose(disposing);
			}
			#endregion

			#region Designer generated code
			/// <summary>
			/// Lays out a title, a grid of three rows (read-only serial, masked CNPJ, contract path
			/// with browse button) and a right-to-left button panel that puts the confirm button
			/// before the close button.
			/// </summary>
			private void InitializeComponent()
			{
				this.lblCNPJ = new System.Windows.Forms.Label();
				this.txtCNPJ = new global::Veltatec.Util.Lib.Windows.Controls.PTextBox();
				this.lblContrato = new System.Windows.Forms.Label();
				this.txtContrato = new global::Veltatec.Util.Lib.Windows.Controls.PTextBox();
				this.btnFechar = new System.Windows.Forms.Button();
				this.btnConfirmar = new System.Windows.Forms.Button();
				this.lblTopo = new System.Windows.Forms.Label();
				this.btnContrato = new System.Windows.Forms.Button();
				this.label1 = new System.Windows.Forms.Label();
				this.txtHardDriveSerial = new global::Veltatec.Util.Lib.Windows.Controls.PTextBox();
				this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
				this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
				this.pnlBotoes = new System.Windows.Forms.FlowLayoutPanel();
				this.pnlLayout.SuspendLayout();
				this.tableLayoutPanel1.SuspendLayout();
				this.pnlBotoes.SuspendLayout();
				this.SuspendLayout();
				// lblCNPJ
				this.lblCNPJ.AutoSize = true;
				this.lblCNPJ.Dock = System.Windows.Forms.DockStyle.Right;
				this.lblCNPJ.Location = new System.Drawing.Point(21, 30);
				this.lblCNPJ.Margin = new System.Windows.Forms.Padding(3);
				this.lblCNPJ.Name = "lblCNPJ";
				this.lblCNPJ.Size = new System.Drawing.Size(36, 21);
				this.lblCNPJ.TabIndex = 1;
				this.lblCNPJ.Text = "CNPJ:";
				this.lblCNPJ.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
				// txtCNPJ
				this.txtCNPJ.BorderColor = System.Drawing.Color.Silver;
				this.txtCNPJ.BorderColorFocused = System.Drawing.Color.Silver;
				this.txtCNPJ.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
				this.txtCNPJ.BorderWidth = 1;
				this.txtCNPJ.ColorEnabled = System.Drawing.SystemColors.Window;
				this.txtCNPJ.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
				this.txtCNPJ.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
				this.txtCNPJ.DataType = Veltatec.Base.Enums.DataType.Cnpj;
				this.txtCNPJ.Decimals = 2;
				this.txtCNPJ.InsertKeyMode = System.Windows.Forms.InsertKeyMode.Overwrite;
				this.txtCNPJ.IsEnterTab = true;
				this.txtCNPJ.IsRequired = false;
				this.txtCNPJ.IsSelctAllOnEnter = true;
				this.txtCNPJ.Location = new System.Drawing.Point(63, 30);
				this.txtCNPJ.Mask = "00\\.000\\.000/0000-00";
				this.txtCNPJ.Name = "txtCNPJ";
				this.txtCNPJ.Size = new System.Drawing.Size(147, 21);
				this.txtCNPJ.TabIndex = 4;
				this.txtCNPJ.TextMaxLength = 0;
				// lblContrato
				this.lblContrato.AutoSize = true;
				this.lblContrato.Dock = System.Windows.Forms.DockStyle.Right;
				this.lblContrato.Location = new System.Drawing.Point(3, 57);
				this.lblContrato.Margin = new System.Windows.Forms.Padding(3);
				this.lblContrato.Name = "lblContrato";
				this.lblContrato.Size = new System.Drawing.Size(54, 23);
				this.lblContrato.TabIndex = 2;
				this.lblContrato.Text = "Contrato:";
				this.lblContrato.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
				// txtContrato
				this.txtContrato.BorderColor = System.Drawing.Color.Silver;
				this.txtContrato.BorderColorFocused = System.Drawing.Color.Silver;
				this.txtContrato.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
				this.txtContrato.BorderWidth = 1;
				this.txtContrato.ColorEnabled = System.Drawing.SystemColors.Window;
				this.txtContrato.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
				this.txtContrato.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
				this.txtContrato.DataType = Veltatec.Base.Enums.DataType.NoMask;
				this.txtContrato.Decimals = 2;
				this.txtContrato.Dock = System.Windows.Forms.DockStyle.Fill;
				this.txtContrato.IsEnterTab = true;
				this.txtContrato.IsRequired = false;
				this.txtContrato.IsSelctAllOnEnter = true;
				this.txtContrato.Location = new System.Drawing.Point(63, 57);
				this.txtContrato.Name = "txtContrato";
				this.txtContrato.Size = new System.Drawing.Size(369, 21);
				this.txtContrato.TabIndex = 5;
				this.txtContrato.TextMaxLength = 0;
				// btnFechar
				this.btnFechar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
				this.btnFechar.Location = new System.Drawing.Point(395, 0);
				this.btnFechar.Margin = new System.Windows.Forms.Padding(0, 0, 5, 0);
				this.btnFechar.Name = "btnFechar";
				this.btnFechar.Size = new System.Drawing.Size(75, 34);
				this.btnFechar.TabIndex = 10;
				this.btnFechar.Text = "Sair";
				this.btnFechar.UseVisualStyleBackColor = true;
				this.btnFechar.Click += new System.EventHandler(this.btnFechar_Click);
				// btnConfirmar
				this.btnConfirmar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
				this.btnConfirmar.AutoSize = true;
				this.btnConfirmar.Location = new System.Drawing.Point(315, 0);
				this.btnConfirmar.Margin = new System.Windows.Forms.Padding(0);
				this.btnConfirmar.Name = "btnConfirmar";
				this.btnConfirmar.Size = new System.Drawing.Size(75, 34);
				this.btnConfirmar.TabIndex = 9;
				this.btnConfirmar.Text = "Gerar";
				this.btnConfirmar.UseVisualStyleBackColor = true;
				this.btnConfirmar.Click += new System.EventHandler(this.btnConfirmar_Click);
				// lblTopo
				this.lblTopo.AutoSize = true;
				this.lblTopo.Dock = System.Windows.Forms.DockStyle.Top;
				this.lblTopo.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
				this.lblTopo.Location = new System.Drawing.Point(3, 3);
				this.lblTopo.Margin = new System.Windows.Forms.Padding(3, 3, 3, 13);
				this.lblTopo.Name = "lblTopo";
				this.lblTopo.Padding = new System.Windows.Forms.Padding(0, 6, 0, 0);
				this.lblTopo.Size = new System.Drawing.Size(484, 24);
				this.lblTopo.TabIndex = 0;
				this.lblTopo.Text = "Cadastro de Empresa - ZenteBex";
				this.lblTopo.TextAlign = System.Drawing.ContentAlignment.TopCenter;
				// btnContrato
				this.btnContrato.AutoSize = true;
				this.btnContrato.Location = new System.Drawing.Point(438, 57);
				this.btnContrato.Name = "btnContrato";
				this.btnContrato.Size = new System.Drawing.Size(29, 23);
				this.btnContrato.TabIndex = 6;
				this.btnContrato.Text = "...";
				this.btnContrato.UseVisualStyleBackColor = true;
				this.btnContrato.Click += new System.EventHandler(this.btnContrato_Click);
				// label1
				this.label1.AutoSize = true;
				this.label1.Dock = System.Windows.Forms.DockStyle.Right;
				this.label1.Location = new System.Drawing.Point(3, 3);
				this.label1.Margin = new System.Windows.Forms.Padding(3);
				this.label1.Name = "label1";
				this.label1.Size = new System.Drawing.Size(54, 21);
				this.label1.TabIndex = 0;
				this.label1.Text = "Serial HD:";
				this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
				// txtHardDriveSerial
				this.txtHardDriveSerial.BackColor = System.Drawing.SystemColors.Window;
				this.txtHardDriveSerial.BorderColor = System.Drawing.Color.Silver;
				this.txtHardDriveSerial.BorderColorFocused = System.Drawing.Color.Silver;
				this.txtHardDriveSerial.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
				this.txtHardDriveSerial.BorderWidth = 1;
				this.txtHardDriveSerial.ColorEnabled = System.Drawing.SystemColors.Window;
				this.txtHardDriveSerial.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
				this.txtHardDriveSerial.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
				this.txtHardDriveSerial.DataType = Veltatec.Base.Enums.DataType.NoMask;
				this.txtHardDriveSerial.Decimals = 2;
				this.txtHardDriveSerial.Dock = System.Windows.Forms.DockStyle.Top;
				this.txtHardDriveSerial.IsEnterTab = true;
				this.txtHardDriveSerial.IsRequired = false;
				this.txtHardDriveSerial.IsSelctAllOnEnter = true;
				this.txtHardDriveSerial.Location = new System.Drawing.Point(63, 3);
				this.txtHardDriveSerial.Name = "txtHardDriveSerial";
				this.txtHardDriveSerial.ReadOnly = true;
				this.txtHardDriveSerial.Size = new System.Drawing.Size(369, 21);
				this.txtHardDriveSerial.TabIndex = 3;
				this.txtHardDriveSerial.TextMaxLength = 0;
				// pnlLayout
				this.pnlLayout.ColumnCount = 1;
				this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
				this.pnlLayout.Controls.Add(this.tableLayoutPanel1, 0, 2);
				this.pnlLayout.Controls.Add(this.pnlBotoes, 0, 4);
				this.pnlLayout.Controls.Add(this.lblTopo, 0, 0);
				this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
				this.pnlLayout.Location = new System.Drawing.Point(0, 0);
				this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
				this.pnlLayout.Name = "pnlLayout";
				this.pnlLayout.RowCount = 5;
				this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
				this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
				this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
				this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
				this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
				this.pnlLayout.Size = new System.Drawing.Size(490, 259);
				this.pnlLayout.TabIndex = 13;
				// tableLayoutPanel1
				this.tableLayoutPanel1.AutoSize = true;
				this.tableLayoutPanel1.ColumnCount = 3;
				this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
				this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
				this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
				this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
				this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
				this.tableLayoutPanel1.Controls.Add(this.lblCNPJ, 0, 1);
				this.tableLayoutPanel1.Controls.Add(this.txtHardDriveSerial, 1, 0);
				this.tableLayoutPanel1.Controls.Add(this.txtContrato, 1, 2);
				this.tableLayoutPanel1.Controls.Add(this.lblContrato, 0, 2);
				this.tableLayoutPanel1.Controls.Add(this.txtCNPJ, 1, 1);
				this.tableLayoutPanel1.Controls.Add(this.btnContrato, 2, 2);
				this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
				this.tableLayoutPanel1.Location = new System.Drawing.Point(10, 81);
				this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(10);
				this.tableLayoutPanel1.Name = "tableLayoutPanel1";
				this.tableLayoutPanel1.RowCount = 3;
				this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
				this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
				this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
				this.tableLayoutPanel1.Size = new System.Drawing.Size(470, 83);
				this.tableLayoutPanel1.TabIndex = 1;
				// pnlBotoes
				this.pnlBotoes.AutoSize = true;
				this.pnlBotoes.Controls.Add(this.btnFechar);
				this.pnlBotoes.Controls.Add(this.btnConfirmar);
				this.pnlBotoes.Dock = System.Windows.Forms.DockStyle.Bottom;
				this.pnlBotoes.Location = new System.Drawing.Point(10, 215);
				this.pnlBotoes.Margin = new System.Windows.Forms.Padding(10);
				this.pnlBotoes.Name = "pnlBotoes";
				this.pnlBotoes.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
				this.pnlBotoes.Size = new System.Drawing.Size(470, 34);
				this.pnlBotoes.TabIndex = 2;
				// FrmCadastroEmpresa
				this.ClientSize = new System.Drawing.Size(490, 259);
				this.Controls.Add(this.pnlLayout);
				this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
				this.Name = "FrmCadastroEmpresa";
				this.Text = "Cadastro de Empresa - ZenteBex";
				this.Activated += new System.EventHandler(this.FrmMain_Activated);
				this.pnlLayout.ResumeLayout(false);
				this.pnlLayout.PerformLayout();
				this.tableLayoutPanel1.ResumeLayout(false);
				this.tableLayoutPanel1.PerformLayout();
				this.pnlBotoes.ResumeLayout(false);
				this.pnlBotoes.PerformLayout();
				this.ResumeLayout(false);

			}
			#endregion
		}
	}
