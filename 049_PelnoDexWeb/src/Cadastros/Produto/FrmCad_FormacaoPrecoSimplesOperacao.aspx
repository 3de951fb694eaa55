<%@ Page Language="C#" CodeBehind="FrmCad_FormacaoPrecoSimplesOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Produto.FrmCad_FormacaoPrecoSimplesOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:BorderLayout ID="layoutPrincipal" runat="server" />
    <uc1:PPanel ID="pnlFormacaoPreco" runat="server" />
    <uc1:PPanel ID="pnlTabelaPreco" runat="server" />
    <ext:CompositeField ID="CompositeField2" runat="server" />
    <uc1:PEntitySearchField ID="txtTabelaPreco" runat="server" />
    <uc1:PTextBox ID="txtTabelaPrecoDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtProdutoEmbalagem" runat="server" />
    <uc1:PTextBox ID="txtProdutoEmbalagemDescricao" runat="server" />
    <uc1:PHidden ID="hiddenIsValoresCalculados" runat="server" />
    <uc1:PPanel ID="PPanel3" runat="server" />
    <ext:CompositeField ID="CompositeField3" runat="server" />
    <uc1:PTextBox ID="txtPrecoCompra" runat="server" />
    <ext:CompositeField ID="CompositeField34" runat="server" />
    <uc1:PTextBox ID="txtMarkUpPercentual" runat="server" />
    <uc1:PTextBox ID="txtMarkUpValor" runat="server" />
    <ext:CompositeField ID="CompositeField31" runat="server" />
    <uc1:PTextBox ID="txtPrecoVenda" runat="server" />
    <ext:CompositeField ID="CompositeField33" runat="server" />
    <uc1:PTextBox ID="txtPrecoVendaSugerido" runat="server" />
    <ext:CompositeField ID="CompositeField35" runat="server" />
    <uc1:PFormButton ID="btnCalcularValores" runat="server" />
    <ext:DisplayField ID="DisplayField6" runat="server" />
</asp:Content>
