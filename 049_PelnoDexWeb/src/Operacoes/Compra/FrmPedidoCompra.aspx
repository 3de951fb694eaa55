<%@ Page Language="C#" CodeBehind="FrmPedidoCompra.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Compra.FrmPedidoCompra" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:BorderLayout ID="layoutPrincipal1" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc2:UcConsulta ID="GridConsulta" runat="server" />
</asp:Content>
