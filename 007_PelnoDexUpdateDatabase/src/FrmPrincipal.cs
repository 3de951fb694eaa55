/*
 * Main window of a database updater. When it is first shown, it finds the ERP directory and the
 * IIS application that serves it, then reads database settings and a decrypted password into the
 * static UpdaterConfig. With those settings it either registers the database connection or runs a
 * setup sequence of configuration, update and company dialogs. The menu items open modal forms
 * that work from that static configuration, which InitializeConfig fills during Shown.
 */
using System;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Utils;
using Microsoft.Web.Administration;
using PelnoDex.Business.Preferencias;
using PelnoDex.Core;
using PelnoDex.Domain.Contracts;
using PelnoDex.Update.Database.Config;
using PelnoDex.Update.Database.Forms.Config;
using PelnoDex.Update.Database.Forms.ZenteBex;
using PelnoDex.Update.Database.Forms.Generic;
using PelnoDex.Update.Database.Forms.Updates;
using PelnoDex.Update.Database.Properties;
using Application = Microsoft.Web.Administration.Application;

namespace PelnoDex.Update.Database
{
    public class FrmPrincipal : FrmGeneric
    {
        private MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem utilidadesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem menuAtualizarBancoDeDados;
        private StatusStrip statusStrip;
        private ToolStripStatusLabel toolStripStatusLabel;
        private ToolStripMenuItem configToolStripMenuItem;
        /// <summary>
        /// Starts true. InitializeConfig clears it when the server name, database name or IIS
        /// application name is empty, which sends startup into the setup dialogs instead of
        /// connection registration.
        /// </summary>
        private bool isDatabaseAndIISConfigured = true;
        private ToolStripMenuItem menusToolStripMenuItem;
        private ToolStripMenuItem menuEditorToolStripMenuItem;
        private ToolStripMenuItem pageEditorToolStripMenuItem;
        private ToolStripMenuItem contratoToolStripMenuItem;
        private System.ComponentModel.IContainer components = null;

        #region Construtores

        public FrmPrincipal()
        {
            this.InitializeComponent();
        }

        #endregion

        #region OnEvents
        /// <summary>
        /// Any exception from the version lookup or from configuration is caught here and shown
        /// with its stack trace in an error dialog.
        /// </summary>
        private void FrmPrincipal_Shown(object sender, EventArgs e)
        {
            try
            {
                var version = AssemblyUtils.GetFormattedVersion();
                Text = Text + " - " + version;

                this.InitializeConfig();
            }
            catch (Exception ex)
            {
                this.ShowError(ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// ERPPath must be resolved first, because the IIS lookup, the password file and ConfigJson
        /// all read from that directory.
        /// </summary>
        private void InitializeConfig()
        {
            var appSettings = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings;

            var settings = appSettings.Settings;
            var serverPath = settings["ERPPath"];
            // A missing or empty ERPPath setting falls back to the parent of the current working
            // directory.
            if (serverPath == null || string.IsNullOrEmpty(serverPath.Value))
            {
                UpdaterConfig.ERPPath = Path.GetFullPath("..");
            }
            else
            {
                // Removes one trailing backslash, e.g. "C:\ERP\" becomes "C:\ERP", so the path can
                // equal an IIS PhysicalPath at the lookup below. The empty check above keeps
                // strLength at 0 or more. Only the in-memory setting changes; nothing here saves
                // it.
                var strLength = serverPath.Value.Length - 1;
                var last = serverPath.Value.Substring(strLength);
                if (last == @"\")
                {
                    serverPath.Value = serverPath.Value.Substring(0, strLength);
                }
                UpdaterConfig.ERPPath = serverPath.Value;
            }

            int count = 0;
            var serverManager = new ServerManager();
            var defaultWebSite = serverManager.Sites["Default Web Site"];
            var path = Path.GetFullPath(UpdaterConfig.ERPPath);
            if (defaultWebSite != null)
            {
                try
                {
                    // Matching is plain string equality on the physical path, so a difference in
                    // letter case or separators gives zero matches. The match count is kept for
                    // the duplicate check further down.
                    var applications = defaultWebSite.Applications.Where(x => x.VirtualDirectories.Any(y => y.PhysicalPath == path)).ToArray();
                    count = applications.Length;
                    var application = applications.FirstOrDefault();
                    if (application != null)
                    {
                        UpdaterConfig.ApplicationPoolName = application.ApplicationPoolName;
                        // Application paths begin with "/", so "/erp" gives "erp".
                        UpdaterConfig.ApplicationName = application.Path.Substring(1);
                        FrmConfigManager.ConfigureApplicationPool(serverManager, application.ApplicationPoolName);
                    }
                }
                catch (Exception ex)
                {
                    // The failure is only reported as a warning; ApplicationName stays empty,
                    // which later leads to the setup dialogs.
                    ShowWarning($"Falha ao analisar diretório '{path}'." + StringUtils.NewLine(2) + ex.Message);
                }

            }
            UpdaterConfig.Assembly = typeof(PelnoDexEntity).Assembly;
            UpdaterConfig.ServerUser = "sa";
            // A missing or unreadable password file gives null, so the fixed fallback value below
            // is used.
            UpdaterConfig.ServerPassword = GetServerPassword();
            if (StringUtils.IsEmpty(UpdaterConfig.ServerPassword))
            {
                UpdaterConfig.ServerPassword = "<SERVER_PASSWORD>";
            }

            try
            {
                // A missing config file is only reported as a warning and leaves ServerName and
                // DataBaseName unset; other exceptions reach the Shown handler.
                var config = ConfigJson.LoadInstance(UpdaterConfig.ERPPath);
                UpdaterConfig.ServerName = config.ServerName;
                UpdaterConfig.DataBaseName = config.DataBaseName;
                UpdaterConfig.DataBaseDialect = config.DataBaseDialectEnum;
            }
            catch (FileNotFoundException ex)
            {
                ShowWarning($"Arquivo de configuração '{ex.FileName}' não encontrado.");
            }

            if (StringUtils.IsEmpty(UpdaterConfig.ServerName) || StringUtils.IsEmpty(UpdaterConfig.DataBaseName) ||
                StringUtils.IsEmpty(UpdaterConfig.ApplicationName))
            {
                this.isDatabaseAndIISConfigured = false;
            }

            // More than one match is reported, but startup continues with the first match's pool
            // and name.
            if (count > 1)
            {
                ShowError("Existe mais de um Aplicativo do IIS configurado para o diretório da aplicação:" +
                          StringUtils.NewLine(2) + path);
            }

            // Setup path: cancelling the configuration dialog ends the process with exit code 0.
            // Otherwise it runs the database update and then the company registration, and the
            // Contrato menu stays hidden until the update dialog has closed.
            if (!this.isDatabaseAndIISConfigured)
            {
                this.contratoToolStripMenuItem.Visible = false;
                var dialogResult = new FrmConfigManager().ShowAndDisposeDialog();
                if (dialogResult != DialogResult.OK)
                {
                    Environment.Exit(0);
                }
                else
                {
                    this.isDatabaseAndIISConfigured = true;
                    this.menuAtualizarBancoDeDados.Visible = true;
                    new FrmUpdateDatabase().ShowAndDisposeDialog();
                    this.contratoToolStripMenuItem.Visible = true;
                    dialogResult = new FrmCadastroEmpresa().ShowAndDisposeDialog();
                    if (dialogResult == DialogResult.OK)
                    {
                        ShowInformation("Instalação concluída.");
                    }
                }
            }
            else
            {
                // The connection is registered under "PelnoDex" with the values gathered above,
                // before the preference and repository initialisation.
                var sqlClientFactory = UpdaterConfig.DbProviderFactory;
                EntityManagerHelper.AddConfiguration("PelnoDex", UpdaterConfig.Assembly, UpdaterConfig.ServerName, UpdaterConfig.DataBaseName,
                    UpdaterConfig.DataBaseDialect, sqlClientFactory, UpdaterConfig.ServerUser,
                    UpdaterConfig.ServerPassword);
                PreferenciaBusiness.InitParametrosFixos();

                Repository.Init();
            }
        }

        /// <summary>
        /// Reads the whole password file and decrypts it. It returns null when the file does not
        /// exist or when reading or decrypting throws, so the caller can use its fallback.
        /// </summary>
        private string GetServerPassword()
        {
            try
            {
                var egpFile = new FileInfo(Path.Combine(UpdaterConfig.ERPPath, "9b4de87e1553fc2d783f77fedf0e31eb.egp"));
                if (!egpFile.Exists)
                {
                    return null;
                }

                string value;
                using (var fs = new FileStream(egpFile.FullName, FileMode.Open, FileAccess.Read))
                {
                    using (var sr = new StreamReader(fs))
                    {
                        value = EncryptUtils.Decrypt(sr.ReadToEnd());
                    }
                }

                return value;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Enter is turned into a Tab step by the extension method.
        /// </summary>
        private void FrmPrincipal_KeyPress(object sender, KeyPressEventArgs e)
        {
            this.SendTabWhenEnterKeyPress(e);
        }

        /// <summary>
        /// Each menu handler opens its form modally and disposes it when the dialog closes.
        /// </summary>
        private void MenuAtualizarBancoDeDados_Click(object sender, EventArgs e)
        {
            using (var frm = new FrmUpdateDatabase())
            {
                frm.ShowDialog();
            }
        }
        #endregion

        #region MenusToolStripMenuItem
        /// <summary>
        /// Its parent menu is set invisible in InitializeComponent, and nothing here makes it
        /// visible again.
        /// </summary>
        private void MenuEditorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (var frm = new FrmMenuEditor())
            {
                frm.ShowDialog();
            }
        }

        private void PageEditorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (var frm = new FrmPageEditor())
            {
                frm.ShowDialog();
            }
        }

        #endregion

        private void ContratoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (var frm = new FrmCadastroEmpresa())
            {
                frm.ShowDialog();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Besides the layout, this wires the Shown and KeyPress handlers that start configuration
        /// and handle Enter.
        /// </summary>
        private void InitializeComponent()
        {
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.utilidadesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuAtualizarBancoDeDados = new System.Windows.Forms.ToolStripMenuItem();
            this.menusToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuEditorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pageEditorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contratoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.configToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip1.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.utilidadesToolStripMenuItem,
            this.menusToolStripMenuItem,
            this.contratoToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(830, 24);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuPrincipal";
            // 
            // utilidadesToolStripMenuItem
            // 
            this.utilidadesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuAtualizarBancoDeDados});
            this.utilidadesToolStripMenuItem.Name = "utilidadesToolStripMenuItem";
            this.utilidadesToolStripMenuItem.Size = new System.Drawing.Size(104, 20);
            this.utilidadesToolStripMenuItem.Text = "Banco de Dados";
            // 
            // menuAtualizarBancoDeDados
            // 
            this.menuAtualizarBancoDeDados.Name = "menuAtualizarBancoDeDados";
            this.menuAtualizarBancoDeDados.Size = new System.Drawing.Size(208, 22);
            this.menuAtualizarBancoDeDados.Text = "Atualizar Banco de Dados";
            this.menuAtualizarBancoDeDados.Click += new System.EventHandler(this.MenuAtualizarBancoDeDados_Click);
            // 
            // menusToolStripMenuItem
            // 
            this.menusToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuEditorToolStripMenuItem,
            this.pageEditorToolStripMenuItem});
            this.menusToolStripMenuItem.Name = "menusToolStripMenuItem";
            this.menusToolStripMenuItem.Size = new System.Drawing.Size(112, 20);
            this.menusToolStripMenuItem.Text = "ZenteBex Config";
            this.menusToolStripMenuItem.Visible = false;
            // 
            // menuEditorToolStripMenuItem
            // 
            this.menuEditorToolStripMenuItem.Name = "menuEditorToolStripMenuItem";
            this.menuEditorToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
            this.menuEditorToolStripMenuItem.Text = "Menu Editor";
            this.menuEditorToolStripMenuItem.Click += new System.EventHandler(this.MenuEditorToolStripMenuItem_Click);
            // 
            // pageEditorToolStripMenuItem
            // 
            this.pageEditorToolStripMenuItem.Name = "pageEditorToolStripMenuItem";
            this.pageEditorToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
            this.pageEditorToolStripMenuItem.Text = "Page Editor";
            this.pageEditorToolStripMenuItem.Click += new System.EventHandler(this.PageEditorToolStripMenuItem_Click);
            // 
            // contratoToolStripMenuItem
            // 
            this.contratoToolStripMenuItem.Name = "contratoToolStripMenuItem";
            this.contratoToolStripMenuItem.Size = new System.Drawing.Size(66, 20);
            this.contratoToolStripMenuItem.Text = "Contrato";
            this.contratoToolStripMenuItem.Click += new System.EventHandler(this.ContratoToolStripMenuItem_Click);
            // 
            // statusStrip
            // 
            this.statusStrip.BackColor = System.Drawing.SystemColors.Control;
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel});
            this.statusStrip.Location = new System.Drawing.Point(0, 393);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(830, 22);
            this.statusStrip.TabIndex = 3;
            this.statusStrip.Text = "StatusStrip";
            // 
            // toolStripStatusLabel
            // 
            this.toolStripStatusLabel.Name = "toolStripStatusLabel";
            this.toolStripStatusLabel.Size = new System.Drawing.Size(39, 17);
            this.toolStripStatusLabel.Text = "Status";
            // 
            // configToolStripMenuItem
            // 
            this.configToolStripMenuItem.Name = "configToolStripMenuItem";
            this.configToolStripMenuItem.Size = new System.Drawing.Size(96, 20);
            this.configToolStripMenuItem.Text = "Configurações";
            // 
            // FrmPrincipal
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.BackColor = System.Drawing.Color.White;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.ClientSize = new System.Drawing.Size(830, 415);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.menuStrip1);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = Properties.Resources.veltatec_icon_1;
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "FrmPrincipal";
            this.ShowInTaskbar = true;
            this.Text = "ZenteBex Updater";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Shown += new System.EventHandler(this.FrmPrincipal_Shown);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.FrmPrincipal_KeyPress);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
