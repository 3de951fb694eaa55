<%@ Page Language="C#" CodeBehind="FrmReciboImpressao.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Impressoes.ReciboImpressao.FrmReciboImpressao" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:BorderLayout ID="layoutPrincipal1" runat="server" />
    <uc1:PWindow ID="windowEmitirRecibo" runat="server" />
    <uc1:PTextBox ID="txtValor" runat="server" />
    <uc1:PComboBox ID="cmbTipoRecibo" runat="server" />
    <uc1:PDateBox ID="txtDataRecibo" runat="server" />
    <uc1:PTextBox ID="txtPessoaRecebiPago" runat="server" />
    <uc1:PTextArea ID="txtReferente" runat="server" />
    <uc1:PTextBox ID="txtDocumento" runat="server" />
    <uc1:PTextBox ID="txtCidade" runat="server" />
    <uc1:PButton ID="btnConfirmar" runat="server" />
    <uc1:PButton ID="btnCancelar" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc1:PHidden ID="HiddenPreFilters" runat="server" />
    <uc2:UcConsulta ID="consulta" runat="server" />
</asp:Content>
