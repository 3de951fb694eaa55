<%@ Control Language="C#" CodeBehind="UcCadProdutoAdicionalCategoriaItem.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.Cadastros.Restaurante.UcCadProdutoAdicionalCategoriaItem" %>
<%@ Register Src="~/Gui/UserControls/Generic/UcCadGridUnpersistentPaginated.ascx" TagPrefix="uc" TagName="UcCadGridUnpersistentPaginated" %>

<uc:UcCadGridUnpersistentPaginated ID="EntityDependenciesGrid" runat="server" />
<ext:CompositeField ID="compositeField2" runat="server" />
<uc1:PEntitySearchField ID="txtProdutoAdicional" runat="server" />
<uc1:PTextBox ID="txtProdutoAdicionalDescricao" runat="server" />
<uc1:PCheckBox ID="chkIsInativo" runat="server" />
