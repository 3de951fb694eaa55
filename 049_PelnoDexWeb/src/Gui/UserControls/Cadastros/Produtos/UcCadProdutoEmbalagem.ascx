<%@ Control Language="C#" CodeBehind="UcCadProdutoEmbalagem.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.Cadastros.Produtos.UcCadProdutoEmbalagem" %>
<%@ Register Src="~/Gui/UserControls/Generic/UcCadGridUnpersistentPaginated.ascx" TagPrefix="uc" TagName="UcCadGridUnpersistentPaginated" %>

<uc:UcCadGridUnpersistentPaginated ID="EntityDependenciesGrid" runat="server" />
<uc1:PButton ID="btnTributavel" runat="server" />
<uc1:PPanel ID="pnUnidadeMedida" runat="server" />
<uc1:PTextBox ID="txtDescricao" runat="server" />
<ext:CompositeField ID="cpfUnidadeMedida" runat="server" />
<uc1:PEntitySearchField ID="txtProdutoUnidade" runat="server" />
<uc1:PTextBox ID="txtProdutoUnidadeDescricao" runat="server" />
<ext:CompositeField ID="CompositeField1" runat="server" />
<uc1:PEntitySearchField ID="txtRegraTributaria" runat="server" />
<uc1:PTextBox ID="txtRegraTributariaDescricao" runat="server" />
<ext:CompositeField ID="cpfEAN" runat="server" />
<uc1:PTextBox ID="txtEAN" runat="server" />
<uc1:PLinkButton ID="linkGeraNovoEAN" runat="server" />
<uc1:PTriggerField ID="txtQtdeEmbalagem" runat="server" />
<uc1:PTextBox ID="txtPrecoCompra" runat="server" />
<uc1:PTextBox ID="txtComissao" runat="server" />
<uc1:PTextBox ID="txtZeDeliveryProdutoId" runat="server" />
<uc1:PCheckBox ID="chkEstoqueFracionado" runat="server" />
<uc1:PCheckBox ID="chkControlaDataVencimento" runat="server" />
<uc1:PCheckBox ID="chkIgnoraEanImportacao" runat="server" />
<uc1:PCheckBox ID="chkDecomposicao" runat="server" />
<uc1:PCheckBox ID="chkAdicional" runat="server" />
<uc1:PCheckBox ID="chkFichaIndividual" runat="server" />
<uc1:PCheckBox ID="chkInativo" runat="server" />
<uc1:PWindow ID="winFator" runat="server" />
<uc1:PPanel ID="PPanel1" runat="server" />
<uc1:PTextBox ID="txtFator" runat="server" />
<uc1:PFormButton ID="btnCalcularQtdeEmbalagem" runat="server" />
