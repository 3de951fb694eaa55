<%@ Page Language="C#" CodeBehind="FrmPreVenda.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Atendimento.FrmPreVenda" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:TabPanel ID="tabPanel" runat="server" />
    <uc1:PPanel ID="panelConsulta" runat="server" />
    <uc2:UcConsulta ID="GridConsultaPreVenda" runat="server" />
    <uc1:PHidden ID="HiddenPreFilters" runat="server" />
    <uc1:PPanel ID="pnlItensPreVenda" runat="server" />
    <uc1:PTabPanel ID="tabGrid" runat="server" />
    <uc1:PPanel ID="tabAtendimentoItem" runat="server" />
    <uc2:UcGridPanel ID="gridAtendimentoItens" runat="server" />
    <uc1:PHidden ID="atendimentoSelecionadoHiddenField" runat="server" />
    <uc1:PHidden ID="gridAtendimentoItensHiddenPreFilters" runat="server" />
    <uc1:PPanel ID="tabServicoItem" runat="server" />
    <uc2:UcGridPanel ID="gridServicoItens" runat="server" />
    <uc1:PHidden ID="ServicoSelecionadoHiddenField" runat="server" />
    <uc1:PHidden ID="gridServicoItensHiddenPreFilters" runat="server" />
    <uc1:PPanel ID="panelConsultaEstorno" runat="server" />
    <uc2:UcConsulta ID="GridConsultaEstorno" runat="server" />
    <uc1:PHidden ID="HiddenEstornoPreFilters" runat="server" />
    <uc1:PPanel ID="pnlItensEstorno" runat="server" />
    <uc1:PHidden ID="estornoSelecionadoHiddenField" runat="server" />
    <uc1:PHidden ID="gridEstornoItensHiddenPreFilters" runat="server" />
    <uc1:PHidden ID="hiddenLiberacaoKeys" runat="server" />
    <uc1:PHidden ID="hiddenLiberacaoPreFilters" runat="server" />
    <uc1:PHidden ID="hiddenLiberacaoOperacao" runat="server" />
    <uc2:UcGridPanel ID="gridEstornoItens" runat="server" />
</asp:Content>
