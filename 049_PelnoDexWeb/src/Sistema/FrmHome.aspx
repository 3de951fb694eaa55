<%@ Page Language="C#" CodeBehind="FrmHome.cs" Inherits="PelnoDex.Web.Sistema.FrmHome" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title></title>
</head>
<body>
    <form id="form1" runat="server">
        <ext:ResourceManager runat="server" />
    </form>
</body>
</html>
