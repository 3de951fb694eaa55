<%@ Control Language="C#" CodeBehind="UcCadTabelaPrecoFormaPagamento.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.Cadastros.Produtos.UcCadTabelaPrecoFormaPagamento" %>
<%@ Register Src="~/Gui/UserControls/Generic/UcCadGridUnpersistent.ascx" TagPrefix="uc" TagName="UcCadGridUnpersistent" %>

<uc:UcCadGridUnpersistent ID="entityDependenciesGrid" runat="server" />
<ext:CompositeField ID="CompositeField1" runat="server" />
<uc1:PEntitySearchField ID="txtFormaPagamento" runat="server" />
<uc1:PTextBox ID="txtFormaPagamentoDescricao" runat="server" />
