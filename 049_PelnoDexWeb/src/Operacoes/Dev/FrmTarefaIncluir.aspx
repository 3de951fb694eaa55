<%@ Page Language="C#" CodeBehind="FrmTarefaIncluir.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Dev.FrmTarefaIncluir" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc1:PButton ID="btnConfirmar" runat="server" OnDirectClick="btnConfirmar_Click" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PPanel ID="formPanel" runat="server" />
    <ext:CompositeField ID="CompositeField3" runat="server" />
    <uc1:PEntitySearchField ID="txtProjeto" runat="server" />
    <uc1:PTextBox ID="txtProjetoDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField4" runat="server" />
    <uc1:PEntitySearchField ID="txtSolicitacao" runat="server" />
    <uc1:PTextBox ID="txtSolicitacaoDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtDesenvolvedor" runat="server" />
    <uc1:PTextBox ID="txtDesenvolvedorDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField2" runat="server" />
    <uc1:PEntitySearchField ID="txtDesenvolvedorTeste" runat="server" />
    <uc1:PTextBox ID="txtDesenvolvedorTesteDescricao" runat="server" />
    <uc1:PTextBox ID="txtDuracao" runat="server" />
    <uc1:PDateBox ID="txtDataPrazo" runat="server" />
    <uc1:PTimeBox ID="txtHoraPrazo" runat="server" />
    <uc1:PTextArea ID="txtObservacao" runat="server" />
</asp:Content>
