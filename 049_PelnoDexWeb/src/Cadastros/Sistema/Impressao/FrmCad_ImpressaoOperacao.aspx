<%@ Page Language="C#" CodeBehind="FrmCad_ImpressaoOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Sistema.Impressao.FrmCad_ImpressaoOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtPage" runat="server" />
    <uc1:PTextBox ID="txtPageDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField2" runat="server" />
    <uc1:PEntitySearchField ID="txtRelatorio" runat="server" />
    <uc1:PTextBox ID="txtRelatorioDescricao" runat="server" />
    <uc1:PTextBox ID="txtTitulo" runat="server" />
</asp:Content>
