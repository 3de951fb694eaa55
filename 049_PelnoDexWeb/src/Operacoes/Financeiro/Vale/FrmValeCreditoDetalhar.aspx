<%@ Page Language="C#" CodeBehind="FrmValeCreditoDetalhar.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.Vale.FrmValeCreditoDetalhar" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:Viewport ID="Viewport1" runat="server" />
    <uc1:PPanel ID="panelPrincipal" runat="server" />
    <ext:Toolbar ID="toolbarDetalhar" runat="server" />
    <ext:BorderLayout ID="BorderLayout1" runat="server" />
    <uc1:PPanel ID="PanelTitulo" runat="server" />
    <ext:ColumnLayout ID="ColumnLayout2" runat="server" />
    <uc1:PPanel ID="pnlEsquerda" runat="server" />
    <uc1:PLabel ID="lblControle" runat="server" />
    <uc1:PTextBox ID="txtId" runat="server" />
    <ext:CompositeField ID="CompositeField2" runat="server" />
    <uc1:PEntitySearchField ID="txtUsuario" runat="server" />
    <uc1:PTextBox ID="txtUsuarioDescricao" runat="server" />
    <uc1:PDateBox ID="txtData" runat="server" />
    <uc1:PTextBox ID="txtHora" runat="server" />
    <uc1:PTextBox ID="txtOperacao" runat="server" />
    <uc1:PTextBox ID="txtVenda" runat="server" />
    <uc1:PComboBox ID="cmbOperacaoOrigem" runat="server" />
    <ext:CompositeField ID="CompositeField3" runat="server" />
    <uc1:PEntitySearchField ID="txtPessoaOrigem" runat="server" />
    <uc1:PTextBox ID="txtPessoaOrigemDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField4" runat="server" />
    <uc1:PEntitySearchField ID="txtPessoaDestino" runat="server" />
    <uc1:PTextBox ID="txtPessoaDestinoDescricao" runat="server" />
    <uc1:PTextBox ID="txtValorVale" runat="server" />
    <uc1:PTextBox ID="txtValorOrigem" runat="server" />
    <uc1:PTextBox ID="txtValorRestante" runat="server" />
    <uc1:PHidden ID="gridMovimentacaoHiddenPreFilters" runat="server" />
    <uc1:PPanel ID="pnlDireita" runat="server" />
    <uc2:UcGridPanel ID="gridMovimentacao" runat="server" />
</asp:Content>
