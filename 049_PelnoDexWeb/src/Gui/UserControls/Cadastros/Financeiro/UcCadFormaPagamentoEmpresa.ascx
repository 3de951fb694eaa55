<%@ Control Language="C#" CodeBehind="UcCadFormaPagamentoEmpresa.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.Cadastros.Financeiro.UcCadFormaPagamentoEmpresa" %>
<%@ Register Src="~/Gui/UserControls/Generic/UcCadGridUnpersistentPaginated.ascx" TagPrefix="uc" TagName="UcCadGridUnpersistentPaginated" %>

<uc:UcCadGridUnpersistentPaginated ID="entityDependenciesGrid" runat="server" />
<ext:CompositeField ID="CompositeField1" runat="server" />
<uc1:PEntitySearchField ID="txtEmpresa" runat="server" />
<uc1:PTextBox ID="txtEmpresaDescricao" runat="server" />
<ext:TableLayout ID="T2" runat="server" />
<uc1:PTextBox ID="txtAcrescimo" runat="server" />
<uc1:PTextBox ID="txtAcrescimoPorParcela" runat="server" />
<uc1:PTextBox ID="txtDesconto" runat="server" />
