<%@ Page Language="C#" CodeBehind="FrmCentralCalreLia.aspx.cs" Inherits="PelnoDex.Web.Cadastros.EFD.FrmCentralCalreLia" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>
<%@ Register Src="~/Gui/UserControls/CalreLia/UcConsultaProdutosCalreLia.ascx" TagPrefix="uc" TagName="UcConsultaProdutosCalreLia" %>
<%@ Register Src="~/Gui/UserControls/CalreLia/UcProdutoSaneamentoPorEanCalreLia.ascx" TagPrefix="uc" TagName="UcProdutoSaneamentoPorEanCalreLia" %>
<%@ Register Src="~/Gui/UserControls/CalreLia/UcProdutoSaneamentoPorDescricaoCalreLia.ascx" TagPrefix="uc" TagName="UcProdutoSaneamentoPorDescricaoCalreLia" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc1:PPanel ID="panelButtons" runat="server" />
    <uc1:PButton ID="btnCancelar" runat="server" />
    <uc1:PTabPanel ID="tabPanelPrincipal" runat="server" />
    <uc1:PPanel ID="panelCalreLiaConsultaEmbalagens" runat="server" />
    <uc:UcConsultaProdutosCalreLia ID="UcConsultaProdutosCalreLia" runat="server" />
    <uc1:PPanel ID="panelCalreLiaSaneamento" runat="server" />
    <uc:UcProdutoSaneamentoPorEanCalreLia ID="UcProdutoSaneamentoPorEanCalreLia" runat="server" />
    <uc1:PPanel ID="panelCalreLiaSaneamentoPorDescricao" runat="server" />
    <uc:UcProdutoSaneamentoPorDescricaoCalreLia ID="UcProdutoSaneamentoPorDescricaoCalreLia" runat="server" />
</asp:Content>
