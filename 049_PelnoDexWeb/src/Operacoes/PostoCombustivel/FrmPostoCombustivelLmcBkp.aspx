<%@ Page Language="C#" CodeBehind="FrmPostoCombustivelLmcBkp.aspx.cs" Inherits="PelnoDex.Web.Operacoes.PostoCombustivel.FrmPostoCombustivelLmcBkp" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:BorderLayout ID="layoutPrincipal1" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc1:PWindow ID="windowIncluirLmc" runat="server" />
    <uc1:PPanel ID="PPanel21" runat="server" />
    <uc1:PDateBox ID="txtDataInicialLmc" runat="server" />
    <uc1:PDateBox ID="txtDataFinalLmc" runat="server" />
    <ext:Toolbar ID="toolBarIncluirLmc" runat="server" />
    <uc1:PButton ID="btnConfirmarIncluirLmc" runat="server" />
    <uc1:PButton ID="btnCancelarIncluirLmc" runat="server" />
    <uc2:UcConsulta ID="consulta" runat="server" />
    <uc1:PHidden ID="HiddenPreFilters" runat="server" />
</asp:Content>
