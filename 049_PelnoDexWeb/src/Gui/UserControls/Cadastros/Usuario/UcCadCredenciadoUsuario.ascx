<%@ Control Language="C#" CodeBehind="UcCadCredenciadoUsuario.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.Cadastros.Usuario.UcCadCredenciadoUsuario" %>
<%@ Register Src="~/Gui/UserControls/Generic/UcCadGridUnpersistent.ascx" TagPrefix="uc" TagName="UcCadGridUnpersistent" %>

<uc:UcCadGridUnpersistent ID="entityDependenciesGrid" runat="server" />
<ext:CompositeField ID="compositeField1" runat="server" />
<uc1:PEntitySearchField ID="txtUsuario" runat="server" />
<uc1:PTextBox ID="txtUsuarioDescricao" runat="server" />
