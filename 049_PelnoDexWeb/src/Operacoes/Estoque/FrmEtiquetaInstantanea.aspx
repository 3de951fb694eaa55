<%@ Page Language="C#" CodeBehind="FrmEtiquetaInstantanea.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Estoque.FrmEtiquetaInstantanea" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:Panel ID="Panel1" runat="server" />
    <ext:Image ID="Image2" runat="server" />
    <ext:Image ID="Image1" runat="server" />
    <uc1:PLabel ID="lblEtiquetas" runat="server" />
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <uc1:PLabel ID="lblEmbalagemDescricao" runat="server" />
    <uc1:PLabel ID="lblEmbalagemPreco" runat="server" />
</asp:Content>
