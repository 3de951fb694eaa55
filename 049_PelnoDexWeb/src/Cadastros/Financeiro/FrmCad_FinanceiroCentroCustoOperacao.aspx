<%@ Page Language="C#" CodeBehind="FrmCad_FinanceiroCentroCustoOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Financeiro.FrmCad_FinanceiroCentroCustoOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtcCentroCustoGrupo" runat="server" />
    <uc1:PTextBox ID="txtNomeGrupo" runat="server" />
    <ext:CompositeField ID="CompositeField2" runat="server" />
    <uc1:PEntitySearchField ID="txtcCentroCustoSubGrupo" runat="server" />
    <uc1:PTextBox ID="txtNomeSubGrupo" runat="server" />
    <uc1:PTextBox ID="txtDescricao" runat="server" />
    <uc1:PCheckBox ID="txtBalanco" runat="server" />
    <uc1:PCheckBox ID="chkCompra" runat="server" />
    <uc1:PCheckBox ID="chkInvestimento" runat="server" />
    <uc1:PCheckBox ID="chkEmprestimo" runat="server" />
    <uc1:PComboBox ID="cmbTipoCentroDeCusto" runat="server" />
</asp:Content>
