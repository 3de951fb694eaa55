<%@ Page Language="C#" CodeBehind="FrmUploadDetalhar.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Servicos.Backup.FrmUploadDetalhar" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc2:UcConsulta ID="gridUpload" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
</asp:Content>
