<%@ Page Language="C#" CodeBehind="frmCancelarRecebimento.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.ContasReceber.FrmCancelarRecebimento" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:Viewport ID="viewPort1" runat="server" />
    <uc1:PPanel ID="panelRealizarRetorno" runat="server" />
    <uc1:PButton ID="btnConfirmar" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <ext:Panel ID="pnlAtention" runat="server" />
    <uc1:PLabel ID="lblAtention" runat="server" />
    <ext:Panel ID="panel1" runat="server" />
    <uc2:UcGridPanel ID="gridRetornoArquivo" runat="server" />
</asp:Content>
