<%@ Page Language="C#" CodeBehind="FrmRemessaDetalhes.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Boleto.FrmRemessaDetalhes" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:Viewport ID="viewPort" runat="server" />
    <uc1:PPanel ID="panelDetalhes" runat="server" />
    <uc2:UcConsulta ID="consultaRemessaDetalhes" runat="server" />
    <uc1:PHidden ID="HiddenPreFilters" runat="server" />
</asp:Content>
