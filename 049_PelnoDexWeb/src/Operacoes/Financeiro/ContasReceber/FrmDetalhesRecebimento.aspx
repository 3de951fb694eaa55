<%@ Page Language="C#" CodeBehind="FrmDetalhesRecebimento.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.ContasReceber.FrmDetalhesRecebimento" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:Viewport ID="viewPort1" runat="server" />
    <uc1:PPanel ID="panelDetalhes" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PPanel ID="pnlTipos" runat="server" />
    <uc1:PTreePanel ID="treePanelRecebimentos" runat="server" />
</asp:Content>
