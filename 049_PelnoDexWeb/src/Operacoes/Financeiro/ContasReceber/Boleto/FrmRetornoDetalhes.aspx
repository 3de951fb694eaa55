<%@ Page Language="C#" CodeBehind="FrmRetornoDetalhes.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Boleto.FrmRetornoDetalhes" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:Viewport ID="viewPort" runat="server" />
    <uc1:PPanel ID="panelDetalhes" runat="server" />
    <uc2:UcConsulta ID="consultaRetornoDetalhes" runat="server" />
    <uc1:PHidden ID="HiddenPreFilters" runat="server" />
</asp:Content>
