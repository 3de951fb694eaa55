<%@ Page Language="C#" CodeBehind="FrmCad_AtendimentoDesistenciaMotivoOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.CRM.Desistencia.FrmCad_AtendimentoDesistenciaMotivoOperacao" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <uc1:PButton ID="btnConfirmar" runat="server" OnDirectClick="btnConfirmar_Click" />
    <uc1:PButton ID="btnCancelar" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PHidden ID="hiddenMotivoPrimaryKey" runat="server" />
    <uc1:PTextBox ID="txtId" runat="server" />
    <uc1:PTextBox ID="txtDescricao" runat="server" />
</asp:Content>
