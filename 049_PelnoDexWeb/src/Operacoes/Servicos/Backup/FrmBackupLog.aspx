<%@ Page Language="C#" CodeBehind="FrmBackupLog.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Servicos.Backup.FrmBackupLog" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc2:UcConsulta ID="gridBackupLog" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
</asp:Content>
