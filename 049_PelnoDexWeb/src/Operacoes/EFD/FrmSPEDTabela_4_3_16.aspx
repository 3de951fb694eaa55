<%@ Page Language="C#" CodeBehind="FrmSPEDTabela_4_3_16.aspx.cs" Inherits="PelnoDex.Web.Operacoes.EFD.FrmSPEDTabela_4_3_16" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PPanel ID="PPanel12" runat="server" />
    <ext:Toolbar ID="WindowToolbar" runat="server" />
    <uc1:PButton ID="btnConfirmarTabela" runat="server" />
    <uc1:PButton ID="btnCancelarProduto" runat="server" />
    <uc1:PPanel ID="PPanel15" runat="server" />
    <ext:FileUploadField ID="UploadField" runat="server" />
    <ext:BorderLayout ID="layoutPrincipal1" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc2:UcConsulta ID="consulta" runat="server" />
    <uc1:PHidden ID="HiddenPreFilters" runat="server" />
</asp:Content>
