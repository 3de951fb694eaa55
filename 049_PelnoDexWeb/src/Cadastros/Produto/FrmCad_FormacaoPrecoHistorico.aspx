<%@ Page Language="C#" CodeBehind="FrmCad_FormacaoPrecoHistorico.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Produto.FrmCad_FormacaoPrecoHistorico" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc1:PPanel ID="pnlNorte" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PPanel ID="pnlCentro" runat="server" />
    <uc2:UcConsulta ID="GridConsulta" runat="server" />
    <uc1:PHidden ID="HiddenPreFilters" runat="server" />
    <uc1:PHidden ID="HiddenProdutoEmbalagemFiltro" runat="server" />
</asp:Content>
