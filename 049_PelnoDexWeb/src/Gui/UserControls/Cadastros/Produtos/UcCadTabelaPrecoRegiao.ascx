<%@ Control Language="C#" CodeBehind="UcCadTabelaPrecoRegiao.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.Cadastros.Produtos.UcCadTabelaPrecoRegiao" %>
<%@ Register Src="~/Gui/UserControls/Generic/UcCadGridUnpersistent.ascx" TagPrefix="uc" TagName="UcCadGridUnpersistent" %>

<uc:UcCadGridUnpersistent ID="entityDependenciesGrid" runat="server" />
<ext:CompositeField ID="CompositeField1" runat="server" />
<uc1:PEntitySearchField ID="txtRegiao" runat="server" />
<uc1:PTextBox ID="txtRegiaoDescricao" runat="server" />
