<%@ Control Language="C#" CodeBehind="UcCadPessoaFone.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaFone" %>
<%@ Register Src="~/Gui/UserControls/Generic/UcCadGridUnpersistent.ascx" TagPrefix="uc" TagName="UcCadGridUnpersistent" %>

<uc:UcCadGridUnpersistent ID="entityDependenciesGrid" runat="server"><WindowContent>
<uc1:PTextBox ID="txtFone" runat="server" />
<ext:CompositeField ID="cpfTipoFone" runat="server" />
<uc1:PEntitySearchField ID="txtTipoFone" runat="server" />
<uc1:PTextBox ID="txtTipoFoneDescricao" runat="server" ControleDeDado="Inativo" />
<uc1:PCheckBox ID="chkPadrao" runat="server" />
</WindowContent></uc:UcCadGridUnpersistent>
