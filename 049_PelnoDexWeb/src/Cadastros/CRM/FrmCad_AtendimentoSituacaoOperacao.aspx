<%@ Page Language="C#" CodeBehind="FrmCad_AtendimentoSituacaoOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.CRM.FrmCad_AtendimentoSituacaoOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <uc1:PTextBox ID="txtDescricao" runat="server" />
    <ext:Panel ID="pnlColorPicker" runat="server" />
    <ext:Panel ID="pnlColorPreview" runat="server" />
    <uc1:PCheckBox ID="chkTransformarVenda" runat="server" />
    <uc1:PCheckBox ID="chkInativo" runat="server" />
</asp:Content>
