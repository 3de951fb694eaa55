namespace PelnoDex.Web.Cadastros.Empresa {
    
    
    public partial class FrmCad_EmpresaOperacao {
        
        /// <summary>
        /// layoutPrincipal control.
        /// </summary>
        protected global::Ext.Net.BorderLayout layoutPrincipal;
        
        /// <summary>
        /// tabEmpresa control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTabPanel tabEmpresa;
        
        /// <summary>
        /// pnlPessoa control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPessoa;
        
        /// <summary>
        /// cadPessoaJuridica control.
        /// </summary>
        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaJuridica cadPessoaJuridica;
        
        /// <summary>
        /// pnlEndereco control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlEndereco;
        
        /// <summary>
        /// cadPessoaEndereco control.
        /// </summary>
        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaEndereco cadPessoaEndereco;
        
        /// <summary>
        /// pnlFone control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlFone;
        
        /// <summary>
        /// cadPessoaFone control.
        /// </summary>
        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaFone cadPessoaFone;
        
        /// <summary>
        /// pnlEmail control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlEmail;
        
        /// <summary>
        /// cadPessoaEmail control.
        /// </summary>
        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaEmail cadPessoaEmail;
        
        /// <summary>
        /// pnlOutros control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlOutros;
        
        /// <summary>
        /// txtLogoFileUpload control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PFileUploadField txtLogoFileUpload;
        
        /// <summary>
        /// btnLimparLogo control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PFormButton btnLimparLogo;
        
        /// <summary>
        /// imgLogo control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PExtImage imgLogo;
        
        /// <summary>
        /// hiddenHasLogo control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenHasLogo;
    }
}
