<%@ Page Language="C#" CodeBehind="FrmCad_ConvenioOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.CRM.FrmCad_ConvenioOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/CRM/UcCadConvenioCliente.ascx" TagPrefix="uc" TagName="UcCadConvenioCliente" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:BorderLayout ID="layoutPrincipal" runat="server" />
    <uc1:PTabPanel ID="tabConvenio" runat="server" />
    <uc1:PPanel ID="pnlTabelaPreco" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtCliente" runat="server" />
    <uc1:PTextBox ID="txtClienteDescricao" runat="server" />
    <uc1:PPanel ID="pnlCliente" runat="server" />
    <uc:UcCadConvenioCliente ID="cadConvenioCliente" runat="server" />
</asp:Content>
