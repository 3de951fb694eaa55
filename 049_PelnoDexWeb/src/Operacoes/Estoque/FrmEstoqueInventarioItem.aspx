<%@ Page Language="C#" CodeBehind="FrmEstoqueInventarioItem.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Estoque.FrmEstoqueInventarioItem" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:BorderLayout ID="layoutPrincipal" runat="server" />
    <uc1:PWindow ID="windowDataInicial" runat="server" />
    <uc1:PButton ID="btnConfirmarDataInicial" runat="server" />
    <uc1:PButton ID="btnCancelarDataInicial" runat="server" />
    <uc1:PDateBox ID="txtDataFinal" runat="server" />
    <uc1:PComboBox ID="cmbTipoPreco" runat="server" />
    <ext:RadioGroup ID="radioGroupEstoque" runat="server" />
    <uc1:PRadioButton ID="rdEstoqueFiscal" runat="server" />
    <uc1:PRadioButton ID="rdEstoqueGerencial" runat="server" />
    <uc1:PWindow ID="windowInventarioItem" runat="server" />
    <uc1:PButton ID="btnConfirmarItem" runat="server" />
    <uc1:PButton ID="btnCancelarItem" runat="server" />
    <uc1:PEntitySearchField ID="txtProduto" runat="server" />
    <uc1:PTextBox ID="txtProdutoDescricao" runat="server" />
    <uc1:PTextBox ID="txtPreco" runat="server" />
    <uc1:PTextBox ID="txtEstoque" runat="server" />
    <uc1:PHidden ID="hiddenPreFilters" runat="server" />
    <uc2:UcConsulta ID="consulta" runat="server" />
    <uc1:PLabel ID="lblEstoqueTotal" runat="server" />
</asp:Content>
