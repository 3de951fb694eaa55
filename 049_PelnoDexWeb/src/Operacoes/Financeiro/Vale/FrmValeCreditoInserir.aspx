<%@ Page Language="C#" CodeBehind="FrmValeCreditoInserir.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.Vale.FrmValeCreditoInserir" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:Viewport ID="Viewport1" runat="server" />
    <uc1:PPanel ID="panelPrincipal" runat="server" />
    <ext:Toolbar ID="WindowToolbar" runat="server" />
    <uc1:PButton ID="btnConfirmar" runat="server" />
    <uc1:PButton ID="btnCancelar" runat="server" />
    <ext:BorderLayout ID="BorderLayout1" runat="server" />
    <uc1:PPanel ID="PanelTitulo" runat="server" />
    <uc1:PTextBox ID="txtVenda" runat="server" />
    <uc1:PTextBox ID="txtValorVale" runat="server" />
    <uc1:PTextBox ID="txtValorOrigem" runat="server" />
    <uc1:PComboBox ID="cmbOperacaoOrigem" runat="server" />
    <ext:CompositeField ID="cpfCliente" runat="server" />
    <uc1:PEntitySearchField ID="txtCliente" runat="server" />
    <uc1:PTextBox ID="txtClienteDescricao" runat="server" />
    <ext:CompositeField ID="cpfRegistradora" runat="server" />
    <uc1:PEntitySearchField ID="txtRegistradora" runat="server" />
    <uc1:PTextBox ID="txtRegistradoraDescricao" runat="server" />
    <ext:CompositeField ID="cpfCentroCusto" runat="server" />
    <uc1:PEntitySearchField ID="txtCentroCusto" runat="server" />
    <uc1:PTextBox ID="txtCentroCustoDescricao" runat="server" />
</asp:Content>
