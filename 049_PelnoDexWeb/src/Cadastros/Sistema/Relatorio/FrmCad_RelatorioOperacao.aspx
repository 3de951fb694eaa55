<%@ Page Language="C#" CodeBehind="FrmCad_RelatorioOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Sistema.Relatorio.FrmCad_RelatorioOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <uc1:PComboBox ID="cmbMenu" runat="server" />
    <ext:TextField ID="txtTitulo" runat="server" />
    <ext:TextArea ID="txtDescricao" runat="server" />
    <uc1:PCheckBox ID="chkPersonalizado" runat="server" />
    <uc1:PCheckBox ID="chkIsMatricial" runat="server" />
    <ext:FileUploadField ID="txtRelatorioFileUpload" runat="server" />
</asp:Content>
