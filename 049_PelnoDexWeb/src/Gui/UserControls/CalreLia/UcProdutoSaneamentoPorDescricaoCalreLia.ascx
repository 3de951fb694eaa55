<%@ Control Language="C#" CodeBehind="UcProdutoSaneamentoPorDescricaoCalreLia.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.CalreLia.UcProdutoSaneamentoPorDescricaoCalreLia" %>

<uc1:PHidden ID="hiddenNotaFiscalFornecedorPrimaryKey" runat="server" />
<ext:BorderLayout ID="LayoutPrincipal" runat="server" />
<ext:Panel ID="panelNorth" runat="server" />
<ext:Panel ID="panelExcecao" runat="server" />
<uc1:PLabel ID="labelExcecao" runat="server" />
<uc1:PPanel ID="panelPrincipal" runat="server" />
<uc1:PPanel ID="panelLeft" runat="server" />
<uc1:PPanel ID="PPanel4" runat="server" />
<uc1:PHidden ID="hiddenUcConsultaProdutosPreFilters" runat="server" />
<uc2:UcConsulta ID="ucConsultaProdutos" runat="server" />
<uc1:PButton ID="buttonBuscaPorEan" runat="server" />
<uc1:PButton ID="buttonApagarRegraCalreLia" runat="server" />
<uc1:PPanel ID="panelRight" runat="server" />
<uc1:PPanel ID="panelConsultaCalreLiaPorDescricao" runat="server" />
<uc1:PHidden ID="hiddenUcConsultaCalreLiaPorDescricaoPreFilters" runat="server" />
<uc2:UcConsulta ID="ucConsultaCalreLiaPorDescricao" runat="server" />
<uc1:PButton ID="buttonAplicarRegraSelecionada" runat="server" />
