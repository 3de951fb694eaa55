<%@ Control Language="C#" CodeBehind="UcCadPessoaFisicaTrabalhoLocal.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaFisicaTrabalhoLocal" %>
<%@ Register Src="~/Gui/UserControls/Generic/UcCadGridUnpersistent.ascx" TagPrefix="uc" TagName="UcCadGridUnpersistent" %>

<uc:UcCadGridUnpersistent ID="EntityDependenciesGrid" runat="server" />
<ext:CompositeField ID="cpfTrabalhoLocal" runat="server" />
<uc1:PEntitySearchField ID="txtEmpresaTrabalhoLocal" runat="server" />
<uc1:PTextBox ID="txtEmpresaTrabalhoLocalRazaoNome" runat="server" />
<ext:CompositeField ID="cpfTrabalhoProfissao" runat="server" />
<uc1:PEntitySearchField ID="txtTrabalhoProfissao" runat="server" />
<uc1:PTextBox ID="txtTrabalhoProfissaoNome" runat="server" />
<ext:CompositeField ID="cpfTrabalhoFuncao" runat="server" />
<uc1:PEntitySearchField ID="txtTrabalhoFuncao" runat="server" />
<uc1:PTextBox ID="txtTrabalhoFuncaoNome" runat="server" />
<uc1:PTextBox ID="txtFone" runat="server" />
<uc1:PTextBox ID="txtSalario" runat="server" />
<uc1:PTextBox ID="txtRendaExtra" runat="server" />
<uc1:PTextBox ID="txtRendaTotal" runat="server" />
<uc1:PDateBox ID="txtDataAdmissao" runat="server" />
<uc1:PCheckBox ID="chkIsServicoPublico" runat="server" />
<uc1:PCheckBox ID="chkIsServidorPublico" runat="server" />
<uc1:PCheckBox ID="chkIsConcursado" runat="server" />
<uc1:PCheckBox ID="chkIsContratado" runat="server" />
<uc1:PTextArea ID="txtObservacao" runat="server" />
