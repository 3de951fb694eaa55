<%@ Page Language="C#" CodeBehind="Widget_ClienteInfo.aspx.cs" Inherits="PelnoDex.Web.Widget.Cliente.Widget_ClienteInfo" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title></title>
</head>
<body>
    <form id="form1" runat="server">
        <ext:ResourceManager runat="server" />
        <ext:Viewport ID="Viewport1" runat="server" />
        <ext:Panel ID="pnlPrincipal" runat="server" />
        <uc1:PLabelBlock ID="lblCodigo" runat="server" />
        <uc1:PLabelBlock ID="lblNomeRazao" runat="server" />
        <uc1:PLabelBlock ID="lblApelidoFantasia" runat="server" />
        <uc1:PLabelBlock ID="lblCpfCnpj" runat="server" />
        <uc1:PLabelBlock ID="lblBairro" runat="server" />
        <uc1:PLabelBlock ID="lblEndereco" runat="server" />
        <uc1:PLabelBlock ID="lblEnderecoNumero" runat="server" />
        <uc1:PLabelBlock ID="lblEnderecoComplemento" runat="server" />
        <uc1:PLabelBlock ID="lblEnderecoCep" runat="server" />
        <uc1:PLabelBlock ID="lblFone" runat="server" />
        <uc1:PLabelBlock ID="lblEmail" runat="server" />
    </form>
</body>
</html>
