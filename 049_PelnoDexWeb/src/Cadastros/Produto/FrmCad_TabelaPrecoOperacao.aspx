<%@ Page Language="C#" CodeBehind="FrmCad_TabelaPrecoOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Produto.FrmCad_TabelaPrecoOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Produtos/UcCadTabelaPrecoEmpresa.ascx" TagPrefix="uc" TagName="UcCadTabelaPrecoEmpresa" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Produtos/UcCadTabelaPrecoUsuario.ascx" TagPrefix="uc" TagName="UcCadTabelaPrecoUsuario" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Produtos/UcCadTabelaPrecoFormaPagamento.ascx" TagPrefix="uc" TagName="UcCadTabelaPrecoFormaPagamento" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Produtos/UcCadTabelaPrecoRegiao.ascx" TagPrefix="uc" TagName="UcCadTabelaPrecoRegiao" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Produtos/UcCadTabelaPrecoRota.ascx" TagPrefix="uc" TagName="UcCadTabelaPrecoRota" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Produtos/UcCadTabelaPrecoCliente.ascx" TagPrefix="uc" TagName="UcCadTabelaPrecoCliente" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:BorderLayout ID="layoutPrincipal" runat="server" />
    <uc1:PTabPanel ID="tabTabelaPreco" runat="server" />
    <uc1:PPanel ID="pnlTabelaPreco" runat="server" />
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <uc1:PTextBox ID="txtDescricao" runat="server" />
    <uc1:PTextBox ID="txtCustoFuncional" runat="server" />
    <uc1:PCheckBox ID="checkBoxAtualizarCustoFuncionalPercentualAoFormarPreco" runat="server" />
    <uc1:PTextBox ID="txtComissao" runat="server" />
    <uc1:PCheckBox ID="checkBoxAtualizarComissaoPercentualAoFormarPreco" runat="server" />
    <uc1:PTextBox ID="txtLucroPercentual" runat="server" />
    <uc1:PCheckBox ID="checkBoxAtualizarLucroPercentualAoFormarPreco" runat="server" />
    <uc1:PCheckBox ID="chkIsManterLucroFaturarTodos" runat="server" />
    <uc1:PCheckBox ID="chkIsNaoPermiteDesconto" runat="server" />
    <uc1:PPanel ID="pnlEmpresa" runat="server" />
    <uc:UcCadTabelaPrecoEmpresa ID="cadTabelaPrecoEmpresa" runat="server" />
    <uc1:PPanel ID="pnlUsuario" runat="server" />
    <uc:UcCadTabelaPrecoUsuario ID="cadTabelaPrecoUsuario" runat="server" />
    <uc1:PPanel ID="pnlFormaPagamento" runat="server" />
    <uc:UcCadTabelaPrecoFormaPagamento ID="cadTabelaPrecoFormaPagamento" runat="server" />
    <uc1:PPanel ID="pnlRegiao" runat="server" />
    <uc:UcCadTabelaPrecoRegiao ID="cadTabelaPrecoRegiao" runat="server" />
    <uc1:PPanel ID="pnlRota" runat="server" />
    <uc:UcCadTabelaPrecoRota ID="cadTabelaPrecoRota" runat="server" />
    <uc1:PPanel ID="pnlCliente" runat="server" />
    <uc:UcCadTabelaPrecoCliente ID="cadTabelaPrecoCliente" runat="server" />
</asp:Content>
