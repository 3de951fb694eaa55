<%@ Control Language="C#" CodeBehind="UcCadTabelaPrecoRota.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.Cadastros.Produtos.UcCadTabelaPrecoRota" %>
<%@ Register Src="~/Gui/UserControls/Generic/UcCadGridUnpersistent.ascx" TagPrefix="uc" TagName="UcCadGridUnpersistent" %>

<uc:UcCadGridUnpersistent ID="entityDependenciesGrid" runat="server" />
<ext:CompositeField ID="CompositeField1" runat="server" />
<uc1:PEntitySearchField ID="txtRota" runat="server" />
<uc1:PTextBox ID="txtRotaDescricao" runat="server" />
