<%@ Page Language="C#" CodeBehind="FrmFichaTecnicaProducaoOperacao.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Estoque.FrmFichaTecnicaProducaoOperacao" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PPanel ID="panelPrincipal" runat="server" />
    <uc1:PHidden ID="hiddenLiberacaoKeys" runat="server" />
    <uc1:PHidden ID="hiddenLiberacaoPreFilters" runat="server" />
    <uc1:PHidden ID="HiddenConsultaPreFilters" runat="server" />
    <uc2:UcConsulta ID="consulta" runat="server" />
</asp:Content>
