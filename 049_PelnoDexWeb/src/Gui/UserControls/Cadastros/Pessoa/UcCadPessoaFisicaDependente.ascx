<%@ Control Language="C#" CodeBehind="UcCadPessoaFisicaDependente.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaFisicaDependente" %>
<%@ Register Src="~/Gui/UserControls/Generic/UcCadGridUnpersistent.ascx" TagPrefix="uc" TagName="UcCadGridUnpersistent" %>

<uc:UcCadGridUnpersistent ID="entityDependenciesGrid" runat="server" />
<ext:CompositeField ID="cpfPessoaDependente" runat="server" />
<uc1:PEntitySearchField ID="txtPessoaDependente" runat="server" />
<uc1:PTextBox ID="txtPessoaDependenteNome" runat="server" />
<ext:CompositeField ID="cpfGruaParentesco" runat="server" />
<uc1:PEntitySearchField ID="txtGrauParentesco" runat="server" />
<uc1:PTextBox ID="txtGrauParentescoNome" runat="server" />
<uc1:PDateBox ID="txtDataNascimento" runat="server" />
