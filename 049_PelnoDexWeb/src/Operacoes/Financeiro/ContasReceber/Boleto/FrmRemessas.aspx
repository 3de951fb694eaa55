<%@ Page Language="C#" CodeBehind="FrmRemessas.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Boleto.FrmRemessas" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:Viewport ID="viewPort" runat="server" />
    <uc1:PTabPanel ID="tabPanel" runat="server" />
    <uc1:PPanel ID="panelRealizarRemessa" runat="server" />
    <ext:BorderLayout ID="borderLayout" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <ext:Toolbar ID="toolbarPrintBoleto" runat="server" />
    <ext:CompositeField ID="cpfCedente" runat="server" />
    <uc1:PEntitySearchField ID="txtCedente" runat="server" />
    <uc1:PTextBox ID="txtCedenteDescricao" runat="server" />
    <uc1:PEntitySearchField ID="txtCliente" runat="server" />
    <uc1:PTextBox ID="txtClienteDescricao" runat="server" />
    <uc1:PPanel ID="PPanel2" runat="server" />
    <uc1:PDateBox ID="txtDataEmissaoInicial" runat="server" />
    <uc1:PDateBox ID="txtDataEmissaoFinal" runat="server" />
    <uc1:PPanel ID="PPanel3" runat="server" />
    <uc1:PDateBox ID="txtDataVencimentoInicial" runat="server" />
    <uc1:PDateBox ID="txtDataVencimentoFinal" runat="server" />
    <uc1:PHidden ID="HiddenRemessa" runat="server" />
    <uc1:PHidden ID="HiddenRemessaDetalhesPreFilters" runat="server" />
    <uc2:UcGridPanel ID="consultaRemessaDetalhes" runat="server" />
    <uc1:PPanel ID="panelRemessas" runat="server" />
    <uc2:UcConsulta ID="consultaRemessas" runat="server" />
</asp:Content>
