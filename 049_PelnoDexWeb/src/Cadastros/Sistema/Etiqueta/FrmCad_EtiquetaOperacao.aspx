<%@ Page Language="C#" CodeBehind="FrmCad_EtiquetaOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Sistema.Etiqueta.FrmCad_EtiquetaOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <ext:TextField ID="txtTitulo" runat="server" />
    <ext:TextArea ID="txtDescricao" runat="server" />
    <ext:FileUploadField ID="txtEtiquetaFileUpload" runat="server" />
</asp:Content>
