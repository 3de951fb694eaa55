<%@ Page Language="C#" CodeBehind="FrmEstoqueInventario.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Estoque.FrmEstoqueInventario" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:BorderLayout ID="layoutPrincipal" runat="server" />
    <uc1:PWindow ID="windowInventario" runat="server" />
    <ext:Toolbar ID="WindowToolbar" runat="server" />
    <uc1:PButton ID="btnConfirmarInventario" runat="server" />
    <uc1:PButton ID="btnCancelarInventario" runat="server" />
    <uc1:PHidden ID="hiddenInvetario" runat="server" />
    <uc1:PDateBox ID="txtDataPrevisao" runat="server" />
    <uc1:PHidden ID="hiddenPreFilters" runat="server" />
    <uc2:UcConsulta ID="consulta" runat="server" />
</asp:Content>
