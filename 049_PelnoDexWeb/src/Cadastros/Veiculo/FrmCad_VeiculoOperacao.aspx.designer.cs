using PelnoDex.Web.UI.Entity.Controls;

namespace PelnoDex.Web.Cadastros.Veiculo
{
	/// <summary>
	/// Classe FrmCad_VeiculoOperacao
	/// </summary>
	public partial class FrmCad_VeiculoOperacao
    {
        /// <summary>
        /// Painel de controle
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;

        /// <summary>
        /// Controle de digitação de código
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;

        /// <summary>
        /// Controle de digitação de descrição
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescricao;

        /// <summary>
        /// Controle de digitação de placa
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPlaca;

        /// <summary>
        /// Controle de digitação de modelo
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtModelo;

        /// <summary>
        /// Controle de digitação de marca
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtMarca;

        /// <summary>
        /// Controle de digitação de ano
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAno;

        /// <summary>
        /// Controle de digitação de cor
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCor;

        /// <summary>
        /// Controle de seleção de combustível
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PComboBox cmbCombustivel;

        /// <summary>
        /// Controle de digitação de renavam
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtRenavam;

        /// <summary>
        /// Controle de digitação de chassi
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtChassi;

        /// <summary>
        /// Controle de pesquisa de município
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtMunicipio;

        /// <summary>
        /// Controle de descrição do município
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtMunicipioDescricao;

        /// <summary>
        /// Controle de pesquisa de entregador
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtEntregador;

        /// <summary>
        /// Controle de descrição do entregador
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtEntregadorDescricao;
    }
}
