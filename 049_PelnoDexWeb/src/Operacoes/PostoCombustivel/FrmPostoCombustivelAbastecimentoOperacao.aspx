<%@ Page Language="C#" CodeBehind="FrmPostoCombustivelAbastecimentoOperacao.aspx.cs" Inherits="PelnoDex.Web.Operacoes.PostoCombustivel.FrmPostoCombustivelAbastecimentoOperacao" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <ext:Toolbar ID="Toolbar1" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PHidden ID="hiddenAbastecimentoPrimaryKey" runat="server" />
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <uc1:PTextBox ID="txtAtendimento" runat="server" />
    <uc1:PTextBox ID="txtAtendimentoItem" runat="server" />
    <uc1:PTextBox ID="txtBico" runat="server" />
    <uc1:PDateBox ID="txtDataHora" runat="server" />
    <uc1:PTextBox ID="txtEncerrante" runat="server" />
    <uc1:PTextBox ID="txtPrecoUnitario" runat="server" />
    <uc1:PTextBox ID="txtVolumeTotal" runat="server" />
    <uc1:PTextBox ID="txtPrecoTotal" runat="server" />
    <uc1:PTextBox ID="txtEstado" runat="server" />
    <uc1:PCheckBox ID="cbxLancamentoManual" runat="server" />
</asp:Content>
