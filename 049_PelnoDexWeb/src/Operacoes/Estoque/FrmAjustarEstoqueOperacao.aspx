<%@ Page Language="C#" CodeBehind="FrmAjustarEstoqueOperacao.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Estoque.FrmAjustarEstoqueOperacao" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc1:PButton ID="btnConfirmar" runat="server" OnDirectClick="btnConfirmar_Click" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PPanel ID="formPanel" runat="server" />
    <uc1:PLabel ID="lblProduto" runat="server" />
    <uc1:PLabel ID="lblProdutoEmbalagem" runat="server" />
    <uc1:PLabel ID="lblEstoqueAtual" runat="server" />
    <uc1:PTextBox ID="txtEstoqueCorreto" runat="server" />
</asp:Content>
