<%@ Control Language="C#" CodeBehind="UcWhatsAppApi.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.Utilidades.UcWhatsAppApi" %>

<ext:BorderLayout ID="LayoutPrincipal" runat="server" />
<uc1:PPanel ID="panelPrincipal" runat="server" />
<ext:Toolbar ID="Toolbar1" runat="server" />
<uc1:PButton ID="btnVoltar" runat="server" />
<ext:DisplayField ID="DisplayField1" runat="server" />
<uc1:PButton ID="btnCreateInstance" runat="server" />
<uc1:PButton ID="btnGerarQrCode" runat="server" />
<uc1:PPanel ID="formPanel" runat="server" />
<uc1:PTextBox ID="txtCnpj" runat="server" />
<uc1:PTextBox ID="txtNome" runat="server" />
<uc1:PTextBox ID="txtIde" runat="server" />
<uc1:PPanel ID="pnlBarCode" runat="server" />
<img id="imgBarCode" runat="server" alt="" />
