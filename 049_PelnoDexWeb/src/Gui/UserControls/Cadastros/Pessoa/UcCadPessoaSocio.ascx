<%@ Control Language="C#" CodeBehind="UcCadPessoaSocio.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaSocio" %>
<%@ Register Src="~/Gui/UserControls/Generic/UcCadGridUnpersistent.ascx" TagPrefix="uc" TagName="UcCadGridUnpersistent" %>

<uc:UcCadGridUnpersistent ID="entityDependenciesGrid" runat="server" />
<ext:CompositeField ID="cpfPessoaSocio" runat="server" />
<uc1:PEntitySearchField ID="txtPessoaSocio" runat="server" />
<uc1:PTextBox ID="txtPessoaSocioNome" runat="server" />
