<%@ Page Language="C#" CodeBehind="FrmClienteLimite.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Cliente.FrmClienteLimite" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:BorderLayout ID="layoutPrincipal1" runat="server" />
    <uc1:PPanel ID="PPanel3" runat="server" />
    <uc2:UcConsulta ID="consulta" runat="server" />
    <uc1:PWindow ID="window" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <ext:Toolbar ID="WindowToolbar" runat="server" />
    <uc1:PButton ID="btnConfirmar" runat="server" />
    <uc1:PButton ID="btnCancelar" runat="server" />
    <uc1:PPanel ID="panelForm" runat="server" />
    <ext:CompositeField ID="CompositeField2" runat="server" />
    <uc1:PEntitySearchField ID="txtCliente" runat="server" />
    <uc1:PTextBox ID="txtClienteDescricao" runat="server" />
    <uc1:PSmallButton ID="btnClienteSearchComplete" runat="server" />
    <uc1:PPanel ID="PPanel2" runat="server" />
    <ext:ColumnLayout ID="ColumnLayout2" runat="server" />
    <uc1:PPanel ID="pnlTota" runat="server" />
    <uc1:PTextBox ID="txtLimiteTotalAtual" runat="server" />
    <uc1:PFormButton ID="btnCarregarLimiteTotalAtual" runat="server" />
    <uc1:PTextBox ID="txtValorLimiteTotal" runat="server" />
    <uc1:PPanel ID="pnlMe" runat="server" />
    <uc1:PTextBox ID="txtLimiteMensalAtual" runat="server" />
    <uc1:PFormButton ID="btnCarregarLimiteMensalAtual" runat="server" />
    <uc1:PTextBox ID="txtValorLimiteMensal" runat="server" />
    <uc1:PTextArea ID="txtHistorico" runat="server" />
    <uc1:PPanel ID="pnlInformacoes" runat="server" />
    <uc1:PPanel ID="Panel1" runat="server" />
    <uc1:PDynamicLabel ID="lblLimiteUsado" runat="server" />
    <uc1:PDynamicLabel ID="lblLimiteRestante" runat="server" />
    <uc1:PDynamicLabel ID="lblLimiteConcedido" runat="server" />
</asp:Content>
