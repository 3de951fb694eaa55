<%@ Page Language="C#" CodeBehind="FrmBuscaPreco.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Estoque.FrmBuscaPreco" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:Viewport ID="Viewport1" runat="server" />
    <uc1:PPanel ID="PPanel2" runat="server" />
    <ext:Toolbar ID="Toolbar1" runat="server" />
    <uc1:PButton ID="btnConfirmar" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc1:PCheckBox ID="chkAtivarBuscaPreco" runat="server" />
</asp:Content>
