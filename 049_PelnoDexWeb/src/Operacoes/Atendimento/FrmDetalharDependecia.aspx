<%@ Page Language="C#" CodeBehind="FrmDetalharDependecia.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Atendimento.FrmDetalharDependecia" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:Viewport ID="viewPort1" runat="server" />
    <uc1:PPanel ID="panelDetalhes" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PPanel ID="pnlTipos" runat="server" />
    <uc1:PTreePanel ID="treePanelDependencias" runat="server" />
</asp:Content>
