<%@ Control Language="C#" CodeBehind="UcCadPessoaJuridica.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaJuridica" %>

<ext:BorderLayout ID="layoutPrincipal" runat="server" />
<uc1:PPanel ID="pnlPrincipal" runat="server" />
<uc1:PHidden ID="hiddenEntityPrimaryKey" runat="server" />
<uc1:PTextBox ID="txtCodigo" runat="server" />
<uc1:PTextBox ID="txtCodigoPessoa" runat="server" />
<uc1:PDateBox ID="txtDataInclusao" runat="server" />
<uc1:PDateBox ID="txtDataAlteracao" runat="server" />
<uc1:PTextBox ID="txtUsuarioAlteracao" runat="server" />
<uc1:PTriggerField ID="txtCNPJ" runat="server" />
<uc1:PTextBox ID="txtSituacaoReceita" runat="server" />
<uc1:PTextBox ID="txtRazao" runat="server" />
<uc1:PTextBox ID="txtFantasia" runat="server" />
<uc1:PComboBox ID="cmbIndicadorIE" runat="server" />
<uc1:PTextBox ID="txtIE" runat="server" />
<uc1:PTextBox ID="txtIM" runat="server" />
<uc1:PTextBox ID="txtSuframa" runat="server" />
<uc1:PDateBox ID="txtDataFundacao" runat="server" />
<uc1:PTextBox ID="txtIdEstrangeiro" runat="server" />
<uc1:PWindow ID="winConfirmarPesquisa" runat="server" />
<uc1:PPanel ID="pnlConfirmacao" runat="server" />
<uc1:PButton ID="btnConfirmarPesquisa" runat="server" />
<uc1:PButton ID="btnCancelarPesquisa" runat="server" />
