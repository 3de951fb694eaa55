<%@ Page Language="C#" CodeBehind="FrmCentralPreferencias.aspx.cs" Inherits="PelnoDex.Web.Sistema.FrmCentralPreferencias" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>
<%@ Register Src="~/Gui/UserControls/Generic/UcGenericEntityList.ascx" TagPrefix="uc" TagName="UcGenericEntityList" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PTabPanel ID="tabPanel" runat="server" />
    <uc1:PButton ID="btnConfirmarTodos" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PHidden ID="hiddenAbaSelected" runat="server" />
    <uc1:PPanel ID="pnlEmpresaPreferencias" runat="server" />
    <ext:BorderLayout ID="BorderLayoutEmpresa" runat="server" />
    <uc1:PTabPanel ID="tabPanelEmpresa" runat="server" />
    <uc1:PPanel ID="pnlSelecaoEmpresa" runat="server" />
    <uc1:PPanel ID="PPanel5" runat="server" />
    <ext:CompositeField ID="cpfEmpresa" runat="server" />
    <uc1:PEntitySearchField ID="txtEmpresa" runat="server" />
    <uc1:PTextBox ID="txtEmpresaDescricao" runat="server" />
    <ext:CompositeField ID="cpfButtonsEmpresa" runat="server" />
    <uc1:PSmallButton ID="btnBuscarTodasEmpresas" runat="server" />
    <uc1:PSmallButton ID="btnBuscarEmpresa" runat="server" />
    <uc1:PSmallButton ID="btnAdicionarEmpresa" runat="server" />
    <uc1:PPanel ID="PPanel4" runat="server" />
    <uc:UcGenericEntityList ID="genericEmpresaList" runat="server" />
    <uc1:PPanel ID="pnlUsuarioPreferencias" runat="server" />
    <ext:BorderLayout ID="BorderLayoutUsuario" runat="server" />
    <uc1:PPanel ID="panelUsuarioEmpresa" runat="server" />
    <ext:Label ID="labelUsuarioEmpresa" runat="server" />
    <uc1:PTabPanel ID="tabPanelUsuario" runat="server" />
    <uc1:PPanel ID="pnlSelecaoUsuario" runat="server" />
    <uc1:PPanel ID="panelSearchUsuario" runat="server" />
    <ext:CompositeField ID="cpfUsuario" runat="server" />
    <uc1:PEntitySearchField ID="txtUsuario" runat="server" />
    <uc1:PTextBox ID="txtUsuarioDescricao" runat="server" />
    <ext:CompositeField ID="cpfButtonsUsuario" runat="server" />
    <uc1:PSmallButton ID="btnBuscarTodosUsuarios" runat="server" />
    <uc1:PSmallButton ID="btnBuscarUsuario" runat="server" />
    <uc1:PSmallButton ID="btnAdicionarUsuario" runat="server" />
    <uc1:PPanel ID="panelListUsuario" runat="server" />
    <uc:UcGenericEntityList ID="genericUsuarioList" runat="server" />
</asp:Content>
