<%@ Page Language="C#" CodeBehind="FrmRalbeto.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Ralbeto.FrmRalbeto" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PPanel ID="panelPrincipal" runat="server" />
    <uc2:UcConsulta ID="GridConsultaRalbeto" runat="server" />
    <uc1:PHidden ID="HiddenRalbetoPreFilters" runat="server" />
</asp:Content>
