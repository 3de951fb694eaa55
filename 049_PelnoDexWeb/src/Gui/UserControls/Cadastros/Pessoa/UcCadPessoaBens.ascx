<%@ Control Language="C#" CodeBehind="UcCadPessoaBens.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaBens" %>
<%@ Register Src="~/Gui/UserControls/Generic/UcCadGridUnpersistent.ascx" TagPrefix="uc" TagName="UcCadGridUnpersistent" %>

<uc:UcCadGridUnpersistent ID="entityDependenciesGrid" runat="server" />
<uc1:PTextBox ID="txtDescricao" runat="server" />
<uc1:PTextBox ID="txtValor" runat="server" />
