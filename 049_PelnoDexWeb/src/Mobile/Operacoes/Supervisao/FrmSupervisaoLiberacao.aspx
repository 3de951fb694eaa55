<%@ Page Language="C#" CodeBehind="FrmSupervisaoLiberacao.aspx.cs" Inherits="PelnoDex.Web.Mobile.Operacoes.Supervisao.FrmSupervisaoLiberacao" MasterPageFile="~/Mobile/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:BorderLayout ID="layoutPrincipal1" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc2:UcConsulta ID="consulta" runat="server" />
    <uc1:PHidden ID="HiddenLiberacaoKey" runat="server" />
    <uc1:PHidden ID="HiddenPreFilters" runat="server" />
    <uc1:PHidden ID="HiddenPreFiltersControleLiberacao" runat="server" />
</asp:Content>
