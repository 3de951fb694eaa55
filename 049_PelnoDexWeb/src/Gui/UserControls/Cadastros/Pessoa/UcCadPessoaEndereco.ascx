<%@ Control Language="C#" CodeBehind="UcCadPessoaEndereco.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaEndereco" %>
<%@ Register Src="~/Gui/UserControls/Generic/UcCadGridUnpersistent.ascx" TagPrefix="uc" TagName="UcCadGridUnpersistent" %>

<uc:UcCadGridUnpersistent ID="entityDependenciesGrid" runat="server"><WindowContent>
<uc1:PTriggerField ID="txtCep" runat="server" />
<uc1:PTextBox ID="txtEndereco" runat="server" />
<uc1:PTextBox ID="txtNumero" runat="server" />
<uc1:PTextBox ID="txtComplemento" runat="server" />
<ext:CompositeField ID="cpfBairro" runat="server" />
<uc1:PEntitySearchField ID="txtBairro" runat="server" />
<uc1:PTextBox ID="txtBairroDescricao" runat="server" />
<ext:CompositeField ID="cpfMunicipio" runat="server" />
<uc1:PEntitySearchField ID="txtMunicipio" runat="server" />
<uc1:PTextBox ID="txtMunicipioNome" runat="server" />
<ext:CompositeField ID="cpfPais" runat="server" />
<uc1:PEntitySearchField ID="txtPais" runat="server" />
<uc1:PTextBox ID="txtPaisNome" runat="server" />
<uc1:PTextBox ID="txtDistrito" runat="server" />
<ext:CompositeField ID="cpfEnderecoTipo" runat="server" />
<uc1:PEntitySearchField ID="txtEnderecoTipo" runat="server" />
<uc1:PTextBox ID="txtEnderecoTipoDescricao" runat="server" ControleDeDado="Inativo" />
<uc1:PCheckBox ID="chkPadrao" runat="server" />
</WindowContent></uc:UcCadGridUnpersistent>
