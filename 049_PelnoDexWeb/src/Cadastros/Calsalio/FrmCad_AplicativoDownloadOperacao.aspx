<%@ Page Language="C#" CodeBehind="FrmCad_AplicativoDownloadOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Calsalio.FrmCad_AplicativoDownloadOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtAplicativoCategoria" runat="server" />
    <uc1:PTextBox ID="txtAplicativoCategoriaDescricao" runat="server" />
    <uc1:PTextBox ID="txtTitulo" runat="server" />
    <uc1:PTextBox ID="txtVersao" runat="server" />
    <uc1:PTextArea ID="txtDescricao" runat="server" />
    <ext:FileUploadField ID="txtAplicativoFileUpload" runat="server" />
    <uc1:PCheckBox ID="checkAtivo" runat="server" />
</asp:Content>
