<%@ Control Language="C#" CodeBehind="UcCadProdutoEmbalagemVencimento.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.Cadastros.Produtos.UcCadProdutoEmbalagemVencimento" %>
<%@ Register Src="~/Gui/UserControls/Generic/UcCadGridUnpersistent.ascx" TagPrefix="uc" TagName="UcCadGridUnpersistent" %>

<uc:UcCadGridUnpersistent ID="EntityDependenciesGrid" runat="server" />
<uc1:PPanel ID="panel" runat="server" />
<ext:CompositeField ID="CompositeField2" runat="server" />
<uc1:PEntitySearchField ID="txtEmpresa" runat="server" />
<uc1:PTextBox ID="txtEmpresaDescricao" runat="server" />
<ext:CompositeField ID="CompositeField1" runat="server" />
<uc1:PEntitySearchField ID="txtProdutoEmbalagem" runat="server" />
<uc1:PTextBox ID="txtProdutoEmbalagemDescricao" runat="server" />
<uc1:PTextBox ID="txtQuantidade" runat="server" />
<uc1:PTextBox ID="txtVencimento" runat="server" />
