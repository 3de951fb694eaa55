<%@ Page Language="C#" CodeBehind="FrmCubeViewer.aspx.cs" Inherits="PelnoDex.Web.Operacoes.BI.FrmCubeViewer" %>
<%@ Register Assembly="DevExpress.Web.ASPxPivotGrid" Namespace="DevExpress.Web.ASPxPivotGrid" TagPrefix="dx" %>
<%@ Register Assembly="DevExpress.Web.ASPxPivotGrid" Namespace="DevExpress.Web.ASPxPivotGrid.Export" TagPrefix="dx" %>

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
        <dx:ASPxPivotCustomizationControl ID="pivotCustomization" runat="server" />
        <dx:ASPxPivotGrid ID="pivotGrid" runat="server" />
        <dx:ASPxPivotGridExporter ID="pivotExporter" runat="server" ASPxPivotGridID="pivotGrid" />
    </form>
</body>
</html>
