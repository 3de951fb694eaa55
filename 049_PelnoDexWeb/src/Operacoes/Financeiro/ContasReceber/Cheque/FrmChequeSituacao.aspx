<%@ Page Language="C#" CodeBehind="FrmChequeSituacao.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Cheque.FrmChequeSituacao" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:BorderLayout ID="layoutPrincipal" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PWindow ID="windowOperacao" runat="server" />
    <uc1:PButton ID="btnConfirmarOperacao" runat="server" />
    <uc1:PButton ID="btnCancelarOperacao" runat="server" />
    <uc1:PButton ID="btnVoltarOperacao" runat="server" />
    <ext:CompositeField ID="cpfTipoSituacao" runat="server" />
    <uc1:PEntitySearchField ID="txtTipoSituacao" runat="server" />
    <uc1:PTextBox ID="txtTipoSituacaoDescricao" runat="server" />
    <uc1:PDateBox ID="txtDataDevolucao" runat="server" />
    <uc1:PLabel ID="lblValor" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtCentroCusto" runat="server" />
    <uc1:PTextBox ID="txtCentroCustoDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField3" runat="server" />
    <uc1:PEntitySearchField ID="txtRegistradora" runat="server" />
    <uc1:PTextBox ID="txtRegistradoraDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField4" runat="server" />
    <uc1:PEntitySearchField ID="txtTesouraria" runat="server" />
    <uc1:PTextBox ID="txtTesourariaDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField5" runat="server" />
    <uc1:PEntitySearchField ID="txtContaBancaria" runat="server" />
    <uc1:PTextBox ID="txtContaBancariaDescricao" runat="server" />
    <uc1:PTextArea ID="txtObservacao" runat="server" />
    <ext:BorderLayout ID="BorderLayout1" runat="server" />
    <uc1:PHidden ID="hiddenChequePrimaryKey" runat="server" />
    <uc1:PHidden ID="hiddenChequeSituacaoPrimaryKey" runat="server" />
    <uc1:PHidden ID="HiddenPreFilters" runat="server" />
    <uc2:UcConsulta ID="consulta" runat="server" />
</asp:Content>
