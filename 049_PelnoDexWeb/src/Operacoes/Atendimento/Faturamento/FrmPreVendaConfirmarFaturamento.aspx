<%@ Page Language="C#" CodeBehind="FrmPreVendaConfirmarFaturamento.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Atendimento.Faturamento.FrmPreVendaConfirmarFaturamento" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>
<%@ Register Src="~/Operacoes/Atendimento/Faturamento/UcAtendimentoDescontoAcrescimoOutrasDespesas.ascx" TagPrefix="uc" TagName="UcAtendimentoDescontoAcrescimoOutrasDespesas" %>
<%@ Register Src="~/Operacoes/Atendimento/Faturamento/UcAtendimentoFaturamento.ascx" TagPrefix="uc" TagName="UcAtendimentoFaturamento" %>
<%@ Register Src="~/Operacoes/Atendimento/Faturamento/UcAtendimentoInformacoesFooter.ascx" TagPrefix="uc" TagName="UcAtendimentoInformacoesFooter" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:Viewport ID="Viewport1" runat="server" />
    <uc1:PPanel ID="pnlGenerico" runat="server" />
    <ext:Toolbar ID="toolBarButtons" runat="server" />
    <uc1:PButton ID="btnConfirmar" runat="server" />
    <uc1:PButton ID="btnCancelar" runat="server" />
    <uc1:PHidden ID="hiddenLiberacaoKeys" runat="server" />
    <uc1:PHidden ID="hiddenLiberacaoPreFilters" runat="server" />
    <uc1:PHidden ID="hiddenTipoFinalizacao" runat="server" />
    <uc1:PHidden ID="hiddenVendaPrimarykey" runat="server" />
    <uc1:PHidden ID="hiddenServicoTotalValor" runat="server" />
    <uc1:PHidden ID="hiddenProdutoTotalValor" runat="server" />
    <uc1:PHidden ID="hiddenServicoDescontoTotalValor" runat="server" />
    <uc1:PHidden ID="hiddenProdutoDescontoTotalValor" runat="server" />
    <uc1:PHidden ID="hiddenServicoAcrescimoTotalValor" runat="server" />
    <uc1:PHidden ID="hiddenProdutoAcrescimoTotalValor" runat="server" />
    <uc1:PHidden ID="hiddenServicoOutrasDespesasTotalValor" runat="server" />
    <uc1:PHidden ID="hiddenProdutoOutrasDespesasTotalValor" runat="server" />
    <ext:BorderLayout ID="layoutPrincipal1" runat="server" />
    <uc1:PTabPanel ID="tabPreVenda" runat="server" />
    <uc1:PPanel ID="panelDesconto" runat="server" />
    <uc:UcAtendimentoDescontoAcrescimoOutrasDespesas ID="ucAtendimentoDescontoAcrescimoOutrasDespesas" runat="server" />
    <uc1:PPanel ID="pnlFaturamento" runat="server" />
    <uc:UcAtendimentoFaturamento ID="ucAtendimentoFaturamento" runat="server" />
    <uc1:PUserControlContainer ID="panelUcAtendimentoInformacoesFooter" runat="server" />
    <uc:UcAtendimentoInformacoesFooter ID="ucAtendimentoInformacoesFooter" runat="server" />
</asp:Content>
