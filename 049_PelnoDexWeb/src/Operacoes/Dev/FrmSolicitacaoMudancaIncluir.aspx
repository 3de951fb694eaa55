<%@ Page Language="C#" CodeBehind="FrmSolicitacaoMudancaIncluir.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Dev.FrmSolicitacaoMudancaIncluir" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc1:PButton ID="btnConfirmar" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PPanel ID="formPanel" runat="server" />
    <ext:CompositeField ID="CompositeField4" runat="server" />
    <uc1:PEntitySearchField ID="txtProjeto" runat="server" />
    <uc1:PTextBox ID="txtProjetoDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField5" runat="server" />
    <uc1:PEntitySearchField ID="txtPreSolicitacao" runat="server" />
    <uc1:PTextBox ID="txtPreSolicitacaoDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtCliente" runat="server" />
    <uc1:PTextBox ID="txtClienteDescricao" runat="server" />
    <uc1:PComboBox ID="cmbTipo" runat="server" />
    <uc1:PComboBox ID="cmbPrioridade" runat="server" />
    <uc1:PComboBox ID="cmbModulo" runat="server" />
    <uc1:PTextBox ID="txtFuncao" runat="server" />
    <uc1:PTextArea ID="txtObservacao" runat="server" />
</asp:Content>
