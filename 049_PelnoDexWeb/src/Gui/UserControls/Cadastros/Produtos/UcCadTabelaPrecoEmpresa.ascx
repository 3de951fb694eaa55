<%@ Control Language="C#" CodeBehind="UcCadTabelaPrecoEmpresa.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.Cadastros.Produtos.UcCadTabelaPrecoEmpresa" %>
<%@ Register Src="~/Gui/UserControls/Generic/UcCadGridUnpersistent.ascx" TagPrefix="uc" TagName="UcCadGridUnpersistent" %>

<uc:UcCadGridUnpersistent ID="entityDependenciesGrid" runat="server" />
<ext:CompositeField ID="CompositeField1" runat="server" />
<uc1:PEntitySearchField ID="txtEmpresa" runat="server" />
<uc1:PTextBox ID="txtEmpresaDescricao" runat="server" />
