<%@ Control Language="C#" CodeBehind="UcCadProdutoReferencia.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.Cadastros.Produtos.UcCadProdutoReferencia" %>
<%@ Register Src="~/Gui/UserControls/Generic/UcCadGridUnpersistent.ascx" TagPrefix="uc" TagName="UcCadGridUnpersistent" %>

<uc:UcCadGridUnpersistent ID="entityDependenciesGrid" runat="server" />
<uc1:PPanel ID="panel" runat="server" />
<uc1:PTextBox ID="txtDescricao" runat="server" />
<ext:CompositeField ID="compositeField1" runat="server" />
<uc1:PEntitySearchField ID="txtPessoa" runat="server" />
<uc1:PTextBox ID="txtPessoaDescricao" runat="server" />
<ext:CompositeField ID="compositeField2" runat="server" />
<uc1:PEntitySearchField ID="txtProdutoEmbalagem" runat="server" />
<uc1:PTextBox ID="txtProdutoEmbalagemDescricao" runat="server" />
<uc1:PCheckBox ID="chkPadrao" runat="server" />
