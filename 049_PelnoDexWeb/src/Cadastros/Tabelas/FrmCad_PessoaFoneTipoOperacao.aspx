<%@ Page Language="C#" CodeBehind="FrmCad_PessoaFoneTipoOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Tabelas.FrmCad_PessoaFoneTipoOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <uc1:PTextBox ID="txtDescricao" runat="server" ControleDeDado="Obrigatorio" />
</asp:Content>
