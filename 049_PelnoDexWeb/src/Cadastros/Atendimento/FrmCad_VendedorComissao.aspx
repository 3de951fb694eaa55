<%@ Page Language="C#" CodeBehind="FrmCad_VendedorComissao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Atendimento.FrmCad_VendedorComissao" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:BorderLayout ID="layoutPrincipal1" runat="server" />
    <uc1:PPanel ID="pnlGenerico" runat="server" />
    <uc1:PHidden ID="HiddenPreFilters" runat="server" />
    <uc2:UcConsulta ID="consulta" runat="server" />
</asp:Content>
