<%@ Page Language="C#" CodeBehind="FrmEncerrarPromocaoServicoAutomatico.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Servicos.Promocao.FrmEncerrarPromocaoServicoAutomatico" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc1:PPanel ID="PPanel2" runat="server" />
    <ext:Toolbar ID="Toolbar1" runat="server" />
    <uc1:PButton ID="btnConfirmar" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc1:PTimeBox ID="txtHoraVerificacao" runat="server" />
    <uc1:PCheckBox ID="chkAtivarEncerramentoPromocao" runat="server" />
</asp:Content>
