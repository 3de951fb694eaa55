<%@ Control Language="C#" CodeBehind="UcClienteBloqueio.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.Cadastros.Cliente.UcClienteBloqueio" %>

<ext:BorderLayout ID="LayoutPrincipal" runat="server" />
<uc1:PWindow ID="window" runat="server" />
<uc1:PPanel ID="PPanel1" runat="server" />
<ext:Toolbar ID="WindowToolbar" runat="server" />
<uc1:PButton ID="btnConfirmar" runat="server" />
<uc1:PButton ID="btnCancelar" runat="server" />
<uc1:PPanel ID="panelForm" runat="server" />
<ext:CompositeField ID="CompositeField2" runat="server" />
<uc1:PEntitySearchField ID="txtCliente" runat="server" />
<uc1:PTextBox ID="txtClienteDescricao" runat="server" />
<uc1:PTextArea ID="txtHistorico" runat="server" />
<uc1:PLabel ID="lblAcao" runat="server" />
