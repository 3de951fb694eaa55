<%@ Page Language="C#" CodeBehind="FrmRetirarItem.aspx.cs" Inherits="PelnoDex.Web.Operacoes.RetirarItem.FrmRetirarItem" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:BorderLayout ID="layoutPrincipal" runat="server" />
    <uc1:PHidden ID="HiddenConsultaPessoaPreFilters" runat="server" />
    <uc2:UcConsulta ID="consultaPessoa" runat="server" />
</asp:Content>
