<%@ Page Language="C#" CodeBehind="FrmPreferencias.aspx.cs" Inherits="PelnoDex.Web.Sistema.FrmPreferencias" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>
<%@ Register Src="~/Gui/UserControls/Generic/UcGenericEntityList.ascx" TagPrefix="uc" TagName="UcGenericEntityList" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PTabPanel ID="tabPanel" runat="server" />
    <uc1:PPanel ID="pnlEmpresaPreferencias" runat="server" />
    <ext:BorderLayout ID="BorderLayout1" runat="server" />
    <uc1:PPanel ID="panelEmpresaPreferencias" runat="server" />
    <uc1:PPanel ID="pnlSelecaoEmpresa" runat="server" />
    <uc1:PPanel ID="PPanel5" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtEmpresa" runat="server" />
    <uc1:PTextBox ID="txtEmpresaDescricao" runat="server" />
    <uc1:PSmallButton ID="btnBuscarEmpresa" runat="server" />
    <uc1:PSmallButton ID="btnAdicionarEmpresa" runat="server" />
    <uc1:PPanel ID="PPanel4" runat="server" />
    <uc:UcGenericEntityList ID="genericEmpresaList" runat="server" />
    <uc1:PPanel ID="pnlUsuarioPreferencias" runat="server" />
    <ext:BorderLayout ID="BorderLayout2" runat="server" />
    <uc1:PPanel ID="panelUsuarioEmpresa" runat="server" />
    <ext:Label ID="labelUsuarioEmpresa" runat="server" />
    <uc1:PPanel ID="panelUsuarioPreferencias" runat="server" />
    <uc1:PPanel ID="pnlSelecao" runat="server" />
    <uc1:PPanel ID="PPanel7" runat="server" />
    <ext:CompositeField ID="CompositeField2" runat="server" />
    <uc1:PEntitySearchField ID="txtUsuario" runat="server" />
    <uc1:PTextBox ID="txtUsuarioDescricao" runat="server" />
    <uc1:PSmallButton ID="btnBuscarUsuario" runat="server" />
    <uc1:PSmallButton ID="btnAdicionarUsuario" runat="server" />
    <uc1:PPanel ID="PPanel2" runat="server" />
    <uc:UcGenericEntityList ID="genericUsuarioList" runat="server" />
</asp:Content>
