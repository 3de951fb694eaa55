<%@ Control Language="C#" CodeBehind="UcEnvioEmail.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.Sistema.UcEnvioEmail" %>

<ext:BorderLayout ID="BorderLayout1" runat="server" />
<uc1:PPanel ID="PPanel1" runat="server" />
<ext:Toolbar ID="toolbar" runat="server" />
<uc1:PPanel ID="pnlPrincipal" runat="server" />
<uc1:PTextBox ID="txtFrom" runat="server" />
<ext:CompositeField ID="cpfPessoa" runat="server" />
<uc1:PEntitySearchField ID="txtPessoa" runat="server" />
<uc1:PTextBox ID="txtPessoaDescricao" runat="server" />
<uc1:PSmallButton ID="btnAdicionarPessoa" runat="server" />
<uc1:PSmallButton ID="btnAdicionarPessoaTodas" runat="server" />
<ext:CompositeField ID="cpfContato" runat="server" />
<uc1:PEntitySearchField ID="txtContato" runat="server" />
<uc1:PTextBox ID="txtContatoDescricao" runat="server" />
<uc1:PSmallButton ID="btnAdicionarContato" runat="server" />
<uc1:PSmallButton ID="btnAdicionarContatoTodos" runat="server" />
<ext:FileUploadField ID="uploadField" runat="server" />
<uc1:PTextBox ID="txtSubject" runat="server" />
<ext:GridPanel ID="gridEmail" runat="server" />
<uc1:PPanel ID="pnlCorpo" runat="server" />
<uc1:PHtmlEditor ID="htmlEditor" runat="server" />
