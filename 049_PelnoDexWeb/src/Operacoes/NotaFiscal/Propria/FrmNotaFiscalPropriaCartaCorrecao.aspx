<%@ Page Language="C#" CodeBehind="FrmNotaFiscalPropriaCartaCorrecao.aspx.cs" Inherits="PelnoDex.Web.Operacoes.NotaFiscal.Propria.FrmNotaFiscalPropriaCartaCorrecao" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:Viewport ID="Viewport1" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc1:PHidden ID="HiddenPreFilters" runat="server" />
    <uc2:UcConsulta ID="consulta" runat="server" />
</asp:Content>
