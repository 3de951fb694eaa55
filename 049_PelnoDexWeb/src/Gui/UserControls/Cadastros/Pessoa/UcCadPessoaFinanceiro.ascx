<%@ Control Language="C#" CodeBehind="UcCadPessoaFinanceiro.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaFinanceiro" %>
<%@ Register Src="~/Gui/UserControls/Generic/UcCadGridUnpersistent.ascx" TagPrefix="uc" TagName="UcCadGridUnpersistent" %>

<uc:UcCadGridUnpersistent ID="entityDependenciesGrid" runat="server" />
<ext:CompositeField ID="cpfBanco" runat="server" />
<uc1:PEntitySearchField ID="txtBanco" runat="server" />
<uc1:PTextBox ID="txtBancoDescricao" runat="server" />
<uc1:PTextBox ID="txtAgencia" runat="server" />
<uc1:PTextBox ID="txtConta" runat="server" />
<uc1:PCheckBox ID="chkChequeEspecial" runat="server" />
<uc1:PTextBox ID="txtTelefoneAgencia" runat="server" />
<uc1:PTextBox ID="txtGerente" runat="server" />
<uc1:PTextArea ID="txtObservacao" runat="server" />
