<%@ Control Language="C#" CodeBehind="UcCadProdutoEmbalagemPreferencia.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.Cadastros.Produtos.UcCadProdutoEmbalagemPreferencia" %>
<%@ Register Src="~/Gui/UserControls/Generic/UcCadGridUnpersistentPaginated.ascx" TagPrefix="uc" TagName="UcCadGridUnpersistentPaginated" %>

<uc:UcCadGridUnpersistentPaginated ID="EntityDependenciesGrid" runat="server" />
<uc1:PPanel ID="panel" runat="server" />
<ext:CompositeField ID="CompositeField2" runat="server" />
<uc1:PEntitySearchField ID="txtEmpresa" runat="server" />
<uc1:PTextBox ID="txtEmpresaDescricao" runat="server" />
<ext:CompositeField ID="CompositeField1" runat="server" />
<uc1:PEntitySearchField ID="txtProdutoEmbalagem" runat="server" />
<uc1:PTextBox ID="txtProdutoEmbalagemDescricao" runat="server" />
<uc1:PTextBox ID="txtLocalizacao" runat="server" />
<uc1:PTextArea ID="txtInformacoesAdicionais" runat="server" />
