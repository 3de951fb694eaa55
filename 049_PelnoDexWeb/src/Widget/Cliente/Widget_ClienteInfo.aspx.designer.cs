namespace PelnoDex.Web.Widget.Cliente {
    
    
    public partial class Widget_ClienteInfo {
        
        /// <summary>
        /// Control Viewport1.
        /// </summary>
        /// <remarks>
        /// Campo gerado automaticamente.
        /// Para modificar, mova a declaração do campo do arquivo de designer para o arquivo de código subjacente.
        /// </remarks>
        protected global::Ext.Net.Viewport Viewport1;
        
        /// <summary>
        /// Control pnlPrincipal.
        /// </summary>
        /// <remarks>
        /// Campo gerado automaticamente.
        /// Para modificar, mova a declaração do campo do arquivo de designer para o arquivo de código subjacente.
        /// </remarks>
        protected global::Ext.Net.Panel pnlPrincipal;
        
        /// <summary>
        /// Control lblCodigo.
        /// </summary>
        /// <remarks>
        /// Campo gerado automaticamente.
        /// Para modificar, mova a declaração do campo do arquivo de designer para o arquivo de código subjacente.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabelBlock lblCodigo;
        
        /// <summary>
        /// Control lblNomeRazao.
        /// </summary>
        /// <remarks>
        /// Campo gerado automaticamente.
        /// Para modificar, mova a declaração do campo do arquivo de designer para o arquivo de código subjacente.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabelBlock lblNomeRazao;
        
        /// <summary>
        /// Control lblApelidoFantasia.
        /// </summary>
        /// <remarks>
        /// Campo gerado automaticamente.
        /// Para modificar, mova a declaração do campo do arquivo de designer para o arquivo de código subjacente.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabelBlock lblApelidoFantasia;
        
        /// <summary>
        /// Control lblCpfCnpj.
        /// </summary>
        /// <remarks>
        /// Campo gerado automaticamente.
        /// Para modificar, mova a declaração do campo do arquivo de designer para o arquivo de código subjacente.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabelBlock lblCpfCnpj;
        
        /// <summary>
        /// Control lblBairro.
        /// </summary>
        /// <remarks>
        /// Campo gerado automaticamente.
        /// Para modificar, mova a declaração do campo do arquivo de designer para o arquivo de código subjacente.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabelBlock lblBairro;
        
        /// <summary>
        /// Control lblEndereco.
        /// </summary>
        /// <remarks>
        /// Campo gerado automaticamente.
        /// Para modificar, mova a declaração do campo do arquivo de designer para o arquivo de código subjacente.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabelBlock lblEndereco;
        
        /// <summary>
        /// Control lblEnderecoNumero.
        /// </summary>
        /// <remarks>
        /// Campo gerado automaticamente.
        /// Para modificar, mova a declaração do campo do arquivo de designer para o arquivo de código subjacente.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabelBlock lblEnderecoNumero;
        
        /// <summary>
        /// Control lblEnderecoComplemento.
        /// </summary>
        /// <remarks>
        /// Campo gerado automaticamente.
        /// Para modificar, mova a declaração do campo do arquivo de designer para o arquivo de código subjacente.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabelBlock lblEnderecoComplemento;
        
        /// <summary>
        /// Control lblEnderecoCep.
        /// </summary>
        /// <remarks>
        /// Campo gerado automaticamente.
        /// Para modificar, mova a declaração do campo do arquivo de designer para o arquivo de código subjacente.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabelBlock lblEnderecoCep;
        
        /// <summary>
        /// Control lblFone.
        /// </summary>
        /// <remarks>
        /// Campo gerado automaticamente.
        /// Para modificar, mova a declaração do campo do arquivo de designer para o arquivo de código subjacente.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabelBlock lblFone;
        
        /// <summary>
        /// Control lblEmail.
        /// </summary>
        /// <remarks>
        /// Campo gerado automaticamente.
        /// Para modificar, mova a declaração do campo do arquivo de designer para o arquivo de código subjacente.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabelBlock lblEmail;
    }
}
