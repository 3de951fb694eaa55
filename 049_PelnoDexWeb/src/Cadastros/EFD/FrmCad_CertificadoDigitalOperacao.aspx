<%@ Page Language="C#" CodeBehind="FrmCad_CertificadoDigitalOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.EFD.FrmCad_CertificadoDigitalOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <ext:DisplayField ID="DisplayField1" runat="server" />
    <uc1:PComboBox ID="cmbCertificado" runat="server" />
</asp:Content>
