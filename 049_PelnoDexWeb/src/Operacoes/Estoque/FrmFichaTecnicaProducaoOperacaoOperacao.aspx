<%@ Page Language="C#" CodeBehind="FrmFichaTecnicaProducaoOperacaoOperacao.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Estoque.FrmFichaTecnicaProducaoOperacaoOperacao" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:Viewport ID="Viewport1" runat="server" />
    <uc1:PPanel ID="pnlHeader" runat="server" />
    <uc1:PHidden ID="hiddenFichaTecnicaPrimaryKey" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <ext:CompositeField ID="cpfEmbalagem" runat="server" />
    <uc1:PEntitySearchField ID="txtProdutoEmbalagem" runat="server" />
    <uc1:PTextBox ID="txtProdutoEmbalagemDescricao" runat="server" />
    <uc1:PTextBox ID="txtQuantidade" runat="server" />
    <uc1:PButton ID="btnLancar" runat="server" />
    <ext:BorderLayout ID="BorderLayout1" runat="server" />
    <uc2:UcGridPanel ID="gridFichaTecnicaSaida" runat="server" />
    <uc1:PHidden ID="gridFichaTecnicaSaidaHiddenPreFilters" runat="server" />
    <uc2:UcGridPanel ID="gridFichaTecnicaEntrada" runat="server" />
    <uc1:PHidden ID="gridFichaTecnicaEntradaHiddenPreFilters" runat="server" />
</asp:Content>
