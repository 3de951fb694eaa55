<%@ Control Language="C#" CodeBehind="UcCadPessoaReferencia.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaReferencia" %>
<%@ Register Src="~/Gui/UserControls/Generic/UcCadGridUnpersistent.ascx" TagPrefix="uc" TagName="UcCadGridUnpersistent" %>

<uc:UcCadGridUnpersistent ID="entityDependenciesGrid" runat="server" />
<ext:CompositeField ID="cpfPessoaReferencia" runat="server" />
<uc1:PEntitySearchField ID="txtPessoaReferencia" runat="server" />
<uc1:PTextBox ID="txtPessoaReferenciaNome" runat="server" />
<uc1:PTextBox ID="txtFone" runat="server" />
<uc1:PTextBox ID="txtObservacao" runat="server" />
