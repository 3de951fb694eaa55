<%@ Page Language="C#" CodeBehind="FrmCad_EFD_CST_ICMSOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.EFD.Tabelas.FrmCad_EFD_CST_ICMSOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <uc1:PTextBox ID="txtDescricao" runat="server" />
    <uc1:PCheckBox ID="chkTributada" runat="server" />
    <uc1:PCheckBox ID="chkReducao" runat="server" />
    <uc1:PCheckBox ID="chkSubstituicaoTributaria" runat="server" />
    <uc1:PCheckBox ID="chkSimplesNacional" runat="server" />
    <uc1:PCheckBox ID="chkIsEfetuaPartilhaIcms" runat="server" />
</asp:Content>
