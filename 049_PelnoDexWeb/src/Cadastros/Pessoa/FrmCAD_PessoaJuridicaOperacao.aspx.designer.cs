namespace PelnoDex.Web.Cadastros.Pessoa
{
    
    
    public partial class FrmCad_PessoaJuridicaOperacao
    {
        
        /// <summary>
        /// layoutPrincipal control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::Ext.Net.BorderLayout layoutPrincipal;
        
        /// <summary>
        /// tabPessoa control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTabPanel tabPessoa;
        
        /// <summary>
        /// pnlPessoa control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPessoa;
        
        /// <summary>
        /// cadPessoaJuridica control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaJuridica cadPessoaJuridica;
        
        /// <summary>
        /// pnlEndereco control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlEndereco;
        
        /// <summary>
        /// cadPessoaEndereco control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaEndereco cadPessoaEndereco;
        
        /// <summary>
        /// pnlFone control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlFone;
        
        /// <summary>
        /// cadPessoaFone control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaFone cadPessoaFone;
    }
}
