<%@ Page Language="C#" CodeBehind="FrmCad_PessoaFisicaEstadoCivilOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Pessoa.Tabelas.FrmCad_PessoaFisicaEstadoCivilOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <uc1:PTextBox ID="txtDescricao" runat="server" />
    <uc1:PCheckBox ID="ckbRequerConjuge" runat="server" />
</asp:Content>
