<%@ Page Language="C#" CodeBehind="FrmDetalhesMovimentacao.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.ContasReceber.FrmDetalhesMovimentacao" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:Viewport ID="viewPort1" runat="server" />
    <uc1:PPanel ID="panelDetalhes" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PPanel ID="pnlTipos" runat="server" />
    <uc1:PTreePanel ID="treePanelMovimentacoes" runat="server" />
</asp:Content>
