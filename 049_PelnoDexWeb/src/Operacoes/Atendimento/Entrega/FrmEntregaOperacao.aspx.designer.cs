namespace PelnoDex.Web.Operacoes.Atendimento.Entrega
{
    public partial class FrmEntregaOperacao
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowQuantidade;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarQuantidade;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarQuantidade;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtQuantidade;
        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowLocalizarTelefone;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltarLocalizarTelefone;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtTelefone;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtTelefoneDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowSelecionarEndereco;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltarSelecionarEndereco;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtEndereco;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtEnderecoDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;
        protected global::Ext.Net.ColumnLayout ColumnLayout3;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCliente;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtClienteDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtVeiculo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtVeiculoDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtEntregador;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtEntregadorDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataEntrega;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataSaida;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataConcluido;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataCancelado;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlDadosEntrega;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtEntregaNome;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtEntregaTelefone;
        protected global::PelnoDex.Web.UI.Entity.Controls.PSmallButton btnLocalizarTelefone;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox cbxNovoTelefone;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTriggerField txtEntregaCep;
        protected global::PelnoDex.Web.UI.Entity.Controls.PSmallButton btnSelecionarEndereco;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtEntregaEndereco;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtEntregaNumero;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtEntregaComplemento;
        protected global::Ext.Net.CompositeField cpfEntregaBairro;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtEntregaBairro;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtEntregaBairroDescricao;
        protected global::Ext.Net.CompositeField cpfEntregaMunicipio;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtEntregaMunicipio;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtEntregaMunicipioNome;
        protected global::Ext.Net.CompositeField cpfEntregaEnderecoTipo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtEntregaEnderecoTipo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtEntregaEnderecoTipoDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel gridAtendimentoItens;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden gridAtendimentoItensHiddenPreFilters;
        protected global::Ext.Net.Menu gridAtendimentoItensContextMenu;
        protected global::Ext.Net.Panel panelButtons;
        protected global::Ext.Net.Button btnAdd;
        protected global::Ext.Net.Button btnAddAll;
        protected global::Ext.Net.Button btnRemove;
        protected global::Ext.Net.Button btnRemoveAll;
        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel gridEntregaItens;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden gridEntregaItensHiddenPreFilters;
        protected global::Ext.Net.Menu gridEntregaItensContextMenu;
    }
}
