<%@ Control Language="C#" CodeBehind="UcCadPessoaAutorizada.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaAutorizada" %>
<%@ Register Src="~/Gui/UserControls/Generic/UcCadGridUnpersistent.ascx" TagPrefix="uc" TagName="UcCadGridUnpersistent" %>

<uc:UcCadGridUnpersistent ID="entityDependenciesGrid" runat="server" />
<uc1:PTextBox ID="txtNome" runat="server" />
<uc1:PTextBox ID="txtCPF" runat="server" />
<uc1:PTextBox ID="txtRG" runat="server" />
<uc1:PTextBox ID="txtCargo" runat="server" />
<uc1:PTextArea ID="txtEndereco" runat="server" />
