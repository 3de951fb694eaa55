<%@ Control Language="C#" CodeBehind="UcCadPessoaAvalista.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaAvalista" %>
<%@ Register Src="~/Gui/UserControls/Generic/UcCadGridUnpersistent.ascx" TagPrefix="uc" TagName="UcCadGridUnpersistent" %>

<uc:UcCadGridUnpersistent ID="entityDependenciesGrid" runat="server" />
<ext:CompositeField ID="cpfPessoaAvalista" runat="server" />
<uc1:PEntitySearchField ID="txtPessoaAvalista" runat="server" />
<uc1:PTextBox ID="txtPessoaAvalistaNome" runat="server" />
