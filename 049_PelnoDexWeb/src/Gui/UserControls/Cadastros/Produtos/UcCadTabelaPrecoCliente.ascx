<%@ Control Language="C#" CodeBehind="UcCadTabelaPrecoCliente.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.Cadastros.Produtos.UcCadTabelaPrecoCliente" %>
<%@ Register Src="~/Gui/UserControls/Generic/UcCadGridUnpersistent.ascx" TagPrefix="uc" TagName="UcCadGridUnpersistent" %>

<uc:UcCadGridUnpersistent ID="entityDependenciesGrid" runat="server" />
<ext:CompositeField ID="CompositeField1" runat="server" />
<uc1:PEntitySearchField ID="txtCliente" runat="server" />
<uc1:PTextBox ID="txtClienteDescricao" runat="server" />
