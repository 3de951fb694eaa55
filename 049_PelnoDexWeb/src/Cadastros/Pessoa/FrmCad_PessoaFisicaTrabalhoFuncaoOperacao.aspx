<%@ Page Language="C#" CodeBehind="FrmCAD_PessoaFisicaTrabalhoFuncaoOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Pessoa.FrmCad_PessoaFisicaTrabalhoFuncaoOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <uc1:PTextBox ID="txtDescricao" runat="server" />
</asp:Content>
