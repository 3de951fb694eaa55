<%@ Page Language="C#" CodeBehind="FrmLogin.aspx.cs" Inherits="PelnoDex.Web.Sistema.FrmLogin" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title></title>
</head>
<body>
    <form id="form1" runat="server">
        <ext:ResourceManager runat="server" />
        <uc1:PTextBox ID="txtLogin" runat="server" />
        <uc1:PTextBox ID="txtSenha" runat="server" />
        <uc1:PButton ID="btnEntrar" runat="server" />
    </form>
</body>
</html>
