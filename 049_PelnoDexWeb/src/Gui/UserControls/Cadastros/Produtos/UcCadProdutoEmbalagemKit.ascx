<%@ Control Language="C#" CodeBehind="UcCadProdutoEmbalagemKit.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.Cadastros.Produtos.UcCadProdutoEmbalagemKit" %>
<%@ Register Src="~/Gui/UserControls/Generic/UcCadGridUnpersistent.ascx" TagPrefix="uc" TagName="UcCadGridUnpersistent" %>

<uc:UcCadGridUnpersistent ID="EntityDependenciesGrid" runat="server" />
<uc1:PDynamicLabel ID="lblQuantidadeInfo" runat="server" />
<uc1:PDynamicLabel ID="lblValorTotalInfo" runat="server" />
<ext:CompositeField ID="cpfProdutoEmbalagem" runat="server" />
<uc1:PEntitySearchField ID="txtProdutoEmbalagem" runat="server" />
<uc1:PTextBox ID="txtProdutoEmbalagemDescricao" runat="server" />
<uc1:PCheckBox ID="chkIsPrecoEmbalagem" runat="server" />
<uc1:PTextBox ID="txtQuantidade" runat="server" />
<uc1:PTextBox ID="txtPrecoVendaUnitario" runat="server" />
