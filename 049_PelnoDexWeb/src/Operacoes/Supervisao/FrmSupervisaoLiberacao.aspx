<%@ Page Language="C#" CodeBehind="FrmSupervisaoLiberacao.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Supervisao.FrmSupervisaoLiberacao" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:BorderLayout ID="layoutPrincipal1" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc2:UcConsulta ID="consulta" runat="server" />
    <uc1:PHidden ID="HiddenLiberacaoKey" runat="server" />
    <uc1:PHidden ID="HiddenPreFilters" runat="server" />
    <uc1:PHidden ID="HiddenPreFiltersControleLiberacao" runat="server" />
    <uc1:PPanel ID="PPanel2" runat="server" />
    <ext:ColumnLayout ID="ColumnLayout1" runat="server" />
    <uc1:PPanel ID="pnlTabela" runat="server" />
    <uc1:PImage ID="PImage1" runat="server" />
    <uc1:PLabel ID="PLabel1" runat="server" />
    <uc1:PLabel ID="lblCredito" runat="server" />
    <uc1:PImage ID="PImage2" runat="server" />
    <uc1:PLabel ID="PLabel2" runat="server" />
    <uc1:PLabel ID="lblDebito" runat="server" />
    <uc1:PImage ID="PImage3" runat="server" />
    <uc1:PLabel ID="PLabel6" runat="server" />
    <uc1:PLabel ID="PLabel7" runat="server" />
    <uc1:PPanel ID="pnlInformacoes" runat="server" />
    <uc1:PTextArea ID="txtLiberacaoDetalhes" runat="server" />
</asp:Content>
