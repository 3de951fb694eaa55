<%@ Control Language="C#" CodeBehind="UcCadPessoaHistorico.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaHistorico" %>
<%@ Register Src="~/Gui/UserControls/Generic/UcCadGridUnpersistent.ascx" TagPrefix="uc" TagName="UcCadGridUnpersistent" %>

<uc:UcCadGridUnpersistent ID="entityDependenciesGrid" runat="server" />
<uc1:PTextArea ID="txtObservacao" runat="server" />
