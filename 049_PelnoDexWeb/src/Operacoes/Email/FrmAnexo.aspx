<%@ Page Language="C#" CodeBehind="FrmAnexo.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Email.FrmAnexo" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:BorderLayout ID="layoutPrincipal1" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc2:UcConsulta ID="GridConsultaAnexo" runat="server" />
    <uc1:PHidden ID="HiddenAnexoPreFilters" runat="server" />
    <uc1:PHidden ID="hiddenEmailPrimaryKey" runat="server" />
</asp:Content>
