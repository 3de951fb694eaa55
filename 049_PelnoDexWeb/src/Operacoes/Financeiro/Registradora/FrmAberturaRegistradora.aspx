<%@ Page Language="C#" CodeBehind="frmRegistradoraAbertura.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.Registradora.FrmAberturaRegistradora" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc1:PButton ID="btnAbrir" runat="server" OnDirectClick="btnAbrir_Click" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PPanel ID="formPanel" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtRegistradora" runat="server" />
    <uc1:PTextBox ID="txtRegistradoraDescricao" runat="server" />
    <uc1:PSmallButton ID="btnRegistradoraSearchComplete" runat="server" />
    <ext:CompositeField ID="CompositeField2" runat="server" />
    <uc1:PEntitySearchField ID="txtTesouraria" runat="server" />
    <uc1:PTextBox ID="txtTesourariaDescricao" runat="server" />
    <uc1:PTextBox ID="txtValorAbertura" runat="server" />
    <uc1:PTextBox ID="txtSenha" runat="server" />
</asp:Content>
