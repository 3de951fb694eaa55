<%@ Page Language="C#" CodeBehind="FrmCad_ProdutoOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Produto.FrmCad_ProdutoOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Produtos/UcCadProdutoEmbalagem.ascx" TagPrefix="uc" TagName="UcCadProdutoEmbalagem" %>
<%@ Register TagPrefix="pw1" Namespace="PelnoDex.Web.Gui.UserControls.Cadastros.Produtos" Assembly="PelnoDex.Web" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Produtos/UcCadProdutoEmbalagemPreferencia.ascx" TagPrefix="uc" TagName="UcCadProdutoEmbalagemPreferencia" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Produtos/UcCadProdutoEmbalagemKit.ascx" TagPrefix="uc" TagName="UcCadProdutoEmbalagemKit" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Produtos/UcCadProdutoReferencia.ascx" TagPrefix="uc" TagName="UcCadProdutoReferencia" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Produtos/UcCadProdutoEmbalagemVencimento.ascx" TagPrefix="uc" TagName="UcCadProdutoEmbalagemVencimento" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Produtos/UcCadProdutoEmbalagemObservacao.ascx" TagPrefix="uc" TagName="UcCadProdutoEmbalagemObservacao" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PPanel ID="pnlProduto" runat="server" />
    <ext:TabPanel ID="tabPanel" runat="server" />
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <uc1:PTextBox ID="txtDescricao" runat="server" />
    <uc1:PTextBox ID="txtDescricaoVenda" runat="server" />
    <uc1:PTextArea ID="txtCaracteristicas" runat="server" />
    <uc1:PTextBox ID="txtAltura" runat="server" />
    <uc1:PTextBox ID="txtComprimento" runat="server" />
    <uc1:PTextBox ID="txtLargura" runat="server" />
    <uc1:PTextBox ID="txtProfundidade" runat="server" />
    <uc1:PTextBox ID="txtPeso" runat="server" />
    <uc1:PTextBox ID="txtCor" runat="server" />
    <uc1:PDateBox ID="txtDataInclusao" runat="server" />
    <uc1:PDateBox ID="txtDataAlteracao" runat="server" />
    <uc1:PTextBox ID="txtUsuarioAlteracao" runat="server" />
    <uc1:PPanel ID="pnlClassificacao" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtNCM" runat="server" />
    <uc1:PTextBox ID="txtNCMDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField3" runat="server" />
    <uc1:PEntitySearchField ID="txtCest" runat="server" />
    <uc1:PTextBox ID="txtCestDescricao" runat="server" />
    <ext:CompositeField ID="cpfMarca" runat="server" />
    <uc1:PEntitySearchField ID="txtMarca" runat="server" />
    <uc1:PTextBox ID="txtMarcaDescricao" runat="server" />
    <ext:CompositeField ID="cpfGrupo" runat="server" />
    <uc1:PEntitySearchField ID="txtGrupo" runat="server" />
    <uc1:PTextBox ID="txtGrupoDescricao" runat="server" />
    <ext:CompositeField ID="cpfSubgrupo" runat="server" />
    <uc1:PEntitySearchField ID="txtSubGrupo" runat="server" />
    <uc1:PTextBox ID="txtSubGrupoDescricao" runat="server" />
    <ext:CompositeField ID="cpfSsecao" runat="server" />
    <uc1:PEntitySearchField ID="txtSecao" runat="server" />
    <uc1:PTextBox ID="txtSecaoDedscricao" runat="server" />
    <ext:CompositeField ID="cpfFamilia" runat="server" />
    <uc1:PEntitySearchField ID="txtFamilia" runat="server" />
    <uc1:PTextBox ID="txtFamiliaDescricao" runat="server" />
    <ext:CompositeField ID="cpfLinha" runat="server" />
    <uc1:PEntitySearchField ID="txtLinha" runat="server" />
    <uc1:PTextBox ID="txtDescLinha" runat="server" />
    <uc1:PComboBox ID="cmbOrigemMercadoria" runat="server" />
    <uc1:PTextBox ID="txtModelo" runat="server" />
    <uc1:PTextBox ID="txtExTipi" runat="server" />
    <uc1:PPanel ID="pnlSPEDTabelas" runat="server" />
    <ext:CompositeField ID="CompositeField20" runat="server" />
    <uc1:PEntitySearchField ID="txtTabelaSPEDIcms5_2" runat="server" />
    <uc1:PTextBox ID="txtTabelaSPEDIcms5_2Descricao" runat="server" />
    <ext:CompositeField ID="cpfTabela4310" runat="server" />
    <uc1:PEntitySearchField ID="txtTabela4310" runat="server" />
    <uc1:PTextBox ID="txtTabela4310Descricao" runat="server" />
    <ext:CompositeField ID="CompositeField2" runat="server" />
    <uc1:PEntitySearchField ID="txtTabela4311" runat="server" />
    <uc1:PTextBox ID="txtTabela4311Descricao" runat="server" />
    <ext:CompositeField ID="cpfTabela4312" runat="server" />
    <uc1:PEntitySearchField ID="txtTabela4312" runat="server" />
    <uc1:PTextBox ID="txtTabela4312Descricao" runat="server" />
    <ext:CompositeField ID="cpfTabela4313" runat="server" />
    <uc1:PEntitySearchField ID="txtTabela4313" runat="server" />
    <uc1:PTextBox ID="txtTabela4313Descricao" runat="server" />
    <ext:CompositeField ID="cpfTabela4314" runat="server" />
    <uc1:PEntitySearchField ID="txtTabela4314" runat="server" />
    <uc1:PTextBox ID="txtTabela4314Descricao" runat="server" />
    <ext:CompositeField ID="cpfTabela4315" runat="server" />
    <uc1:PEntitySearchField ID="txtTabela4315" runat="server" />
    <uc1:PTextBox ID="txtTabela4315Descricao" runat="server" />
    <ext:CompositeField ID="cpfTabela4316" runat="server" />
    <uc1:PEntitySearchField ID="txtTabela4316" runat="server" />
    <uc1:PTextBox ID="txtTabela4316Descricao" runat="server" />
    <uc1:PPanel ID="pnlEmbalagens" runat="server" />
    <uc:UcCadProdutoEmbalagem ID="cadProdutoEmbalagem" runat="server" />
    <uc1:PPanel ID="pnlVencimentos" runat="server" />
    <uc:UcCadProdutoEmbalagemVencimento ID="cadProdutoEmbalagemVencimento" runat="server" />
    <uc1:PPanel ID="pnlPreferencia" runat="server" />
    <uc:UcCadProdutoEmbalagemPreferencia ID="cadProdutoEmbalagemPreferencia" runat="server" />
    <uc1:PPanel ID="pnlKit" runat="server" />
    <uc:UcCadProdutoEmbalagemKit ID="cadProdutoEmbalagemKit" runat="server" />
    <uc1:PPanel ID="pnlPostoCombustivel" runat="server" />
    <ext:CompositeField ID="CompositeField8" runat="server" />
    <uc1:PEntitySearchField ID="txtProdutoAnp" runat="server" />
    <uc1:PTextBox ID="txtProdutoAnpDescricao" runat="server" />
    <uc1:PPanel ID="pnlNFeNFCe" runat="server" />
    <uc1:PTextArea ID="txtInformacoesAdicionais" runat="server" />
    <uc1:PPanel ID="pnlObservacao" runat="server" />
    <uc:UcCadProdutoEmbalagemObservacao ID="cadProdutoEmbalagemObservacao" runat="server" />
    <uc1:PPanel ID="pnlReferencias" runat="server" />
    <uc:UcCadProdutoReferencia ID="cadProdutoReferencia" runat="server" />
    <uc1:PPanel ID="pnlEstoque" runat="server" />
    <uc1:PTextBox ID="txtEstoqueMaximo" runat="server" />
    <uc1:PTextBox ID="txtEstoqueMinimo" runat="server" />
    <uc1:PPanel ID="pnlParametros" runat="server" />
    <uc1:PCheckBox ID="ckbAtivo" runat="server" />
    <uc1:PCheckBox ID="chkVendaApenasTributavel" runat="server" />
    <uc1:PCheckBox ID="ckbPermiteDescricaoLivreNaVenda" runat="server" />
    <uc1:PCheckBox ID="ckbPermiteDescontoNaVenda" runat="server" />
    <uc1:PCheckBox ID="ckbNaoPermiteVenda" runat="server" />
    <uc1:PCheckBox ID="ckbApresentaDirbi" runat="server" />
    <uc1:PTextBox ID="txtDescontoMaximoNaVendaPercentual" runat="server" />
    <uc1:PTextBox ID="txtComissaoNaVendaPercentual" runat="server" />
</asp:Content>
