<%@ Page Language="C#" CodeBehind="FrmEmail.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Email.FrmEmail" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:BorderLayout ID="layoutPrincipal1" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc1:PWindow ID="winAnexo" runat="server" />
    <uc1:PHidden ID="gridAnexoHiddenPreFilters" runat="server" />
    <uc1:PHidden ID="hiddenEmailPrimaryKey" runat="server" />
    <uc2:UcConsulta ID="GridConsultaEmail" runat="server" />
    <uc1:PHidden ID="HiddenEmailPreFilters" runat="server" />
</asp:Content>
