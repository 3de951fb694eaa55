<%@ Control Language="C#" CodeBehind="UcCadProdutoEmbalagemObservacao.aspx.cs" Inherits="PelnoDex.Web.Gui.UserControls.Cadastros.Produtos.UcCadProdutoEmbalagemObservacao" %>
<%@ Register Src="~/Gui/UserControls/Generic/UcCadGridUnpersistent.ascx" TagPrefix="uc" TagName="UcCadGridUnpersistent" %>

<uc:UcCadGridUnpersistent ID="EntityDependenciesGrid" runat="server" />
<ext:CompositeField ID="compositeField1" runat="server" />
<uc1:PEntitySearchField ID="txtProdutoEmbalagem" runat="server" />
<uc1:PTextBox ID="txtProdutoEmbalagemDescricao" runat="server" />
<ext:CompositeField ID="compositeField2" runat="server" />
<uc1:PEntitySearchField ID="txtProdutoEmbalagemObservacao" runat="server" />
<uc1:PTextBox ID="txtProdutoEmbalagemObservacaoDescricao" runat="server" />
