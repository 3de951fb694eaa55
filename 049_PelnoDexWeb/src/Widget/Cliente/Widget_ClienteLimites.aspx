<%@ Page Language="C#" CodeBehind="Widget_ClienteLimites.cs" Inherits="PelnoDex.Web.Widget.Cliente.Widget_ClienteLimites" %>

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
        <uc1:PLabelBlock ID="lblLimite" runat="server" />
        <uc1:PLabelBlock ID="lblLimiteUsado" runat="server" />
        <uc1:PLabelBlock ID="lblLimiteDisponivel" runat="server" />
        <uc1:PLabelBlock ID="lblMediaAtraso" runat="server" />
    </form>
</body>
</html>
