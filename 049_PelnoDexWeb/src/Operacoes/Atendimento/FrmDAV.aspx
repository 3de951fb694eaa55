<%@ Page Language="C#" CodeBehind="FrmDAV.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Atendimento.FrmDAV" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:BorderLayout ID="layoutPrincipal" runat="server" />
    <uc1:PPanel ID="panelConsulta" runat="server" />
    <uc1:PLabel ID="lblTitulo" runat="server" />
    <uc2:UcConsulta ID="GridConsulta" runat="server" />
    <uc1:PHidden ID="HiddenPreFilters" runat="server" />
    <uc1:PHidden ID="hiddenLiberacaoKeys" runat="server" />
    <uc1:PHidden ID="hiddenLiberacaoPreFilters" runat="server" />
    <uc1:PHidden ID="hiddenLiberacaoOperacao" runat="server" />
</asp:Content>
