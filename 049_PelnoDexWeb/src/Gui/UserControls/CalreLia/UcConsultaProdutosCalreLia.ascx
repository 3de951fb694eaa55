<%@ Control Language="C#" CodeBehind="UcConsultaProdutosCalreLia.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.CalreLia.UcConsultaProdutosCalreLia" %>

<ext:BorderLayout ID="LayoutPrincipal" runat="server" />
<uc1:PPanel ID="panelPrincipal" runat="server" />
<uc1:PHidden ID="hiddenUcConsultaProdutosPreFilters" runat="server" />
<uc2:UcConsulta ID="ucConsultaProdutos" runat="server" />
