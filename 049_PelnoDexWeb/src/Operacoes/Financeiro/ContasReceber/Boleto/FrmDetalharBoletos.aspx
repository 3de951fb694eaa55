<%@ Page Language="C#" CodeBehind="FrmDetalharBoletos.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Boleto.FrmDetalharBoletos" MasterPageFile="~/Operacoes/Financeiro/ContasReceber/Master/Pages/WMContaReceberDetalhar.Master" %>

<asp:Content ContentPlaceHolderID="contentDireita" runat="server">
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc1:PTextBox ID="txtNossoNumero" runat="server" />
    <ext:CompositeField ID="cpfCedente" runat="server" />
    <uc1:PEntitySearchField ID="txtCedente" runat="server" />
    <uc1:PTextBox ID="txtCedenteName" runat="server" />
    <uc1:PCheckBox ID="chkIsEnviadoRemessa" runat="server" />
    <uc1:PHidden ID="gridRemessaRetornoHiddenPreFilters" runat="server" />
    <uc2:UcGridPanel ID="gridRemessaRetorno" runat="server" />
</asp:Content>
