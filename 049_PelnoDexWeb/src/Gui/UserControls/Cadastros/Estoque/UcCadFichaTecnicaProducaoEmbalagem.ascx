<%@ Control Language="C#" CodeBehind="UcCadFichaTecnicaProducaoEmbalagem.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.Cadastros.Estoque.UcCadFichaTecnicaProducaoEmbalagem" %>
<%@ Register Src="~/Gui/UserControls/Generic/UcCadGridUnpersistentPaginated.ascx" TagPrefix="uc" TagName="UcCadGridUnpersistentPaginated" %>

<uc:UcCadGridUnpersistentPaginated ID="EntityDependenciesGrid" runat="server" />
<ext:CompositeField ID="compositeField2" runat="server" />
<uc1:PEntitySearchField ID="txtProdutoEmbalagem" runat="server" />
<uc1:PTextBox ID="txtProdutoEmbalagemDescricao" runat="server" />
<uc1:PTextBox ID="txtQuantidade" runat="server" />
