<%@ Page Language="C#" CodeBehind="FrmCubeViewer.aspx.cs" Inherits="PelnoDex.Web.Operacoes.BI.FrmCubeViewer" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title></title>
</head>
<body>
    <form id="form1" runat="server">
        <ext:Image ID="Image1" runat="server" />
        <ext:Label ID="Label1" runat="server" />
        <asp:ScriptManager ID="scriptManagerGenerico" runat="server" />
        <ext:ResourceManager ID="resourceManagerGenerico" runat="server" />
        <uc1:PComboBox ID="cmbExportFormat" runat="server" />
        <uc1:PSmallButton ID="btnSalvar" runat="server" />
        <uc1:PComboBox ID="cmbAnalise" runat="server" />
        <uc1:PSmallButton ID="btnSalvarAnalise" runat="server" />
        <uc1:PSmallButton ID="btnExcluirAnalise" runat="server" />
        <uc1:PSmallButton ID="btnProcessar" runat="server" />
        <uc1:PLabel ID="lblTitulo" runat="server" />
    </form>
</body>
</html>
