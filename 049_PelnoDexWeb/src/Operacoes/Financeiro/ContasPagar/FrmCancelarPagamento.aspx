<%@ Page Language="C#" CodeBehind="FrmCancelarPagamento.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.ContasPagar.FrmCancelarPagamento" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>
<%@ Register Src="~/Gui/UserControls/Operacoes/Financeiro/UcCentroCustoRateio.ascx" TagPrefix="uc" TagName="UcCentroCustoRateio" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc:UcCentroCustoRateio ID="ucCentroCustoRateio" runat="server" />
    <ext:Viewport ID="viewPort1" runat="server" />
    <uc1:PPanel ID="panelRealizarRetorno" runat="server" />
    <uc1:PButton ID="btnConfirmar" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <ext:Panel ID="pnlAtention" runat="server" />
    <uc1:PLabel ID="lblAtention" runat="server" />
    <ext:Panel ID="panel1" runat="server" />
    <uc2:UcGridPanel ID="gridRetornoArquivo" runat="server" />
</asp:Content>
