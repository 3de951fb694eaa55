<%@ Control Language="C#" CodeBehind="UcProjetoUsuario.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.Operacoes.Dev.UcProjetoUsuario" %>

<ext:CompositeField ID="CompositeField1" runat="server" />
<uc1:PEntitySearchField ID="txtUsuario" runat="server" />
<uc1:PTextBox ID="txtUsuarioDescricao" runat="server" />
<uc1:PCheckBox ID="chkIsReceberNotificacoes" runat="server" />
