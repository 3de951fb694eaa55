<%@ Page Language="C#" CodeBehind="FrmCad_FormacaoPreco.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Produto.FrmCad_FormacaoPreco" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc2:UcConsulta ID="GridConsulta" runat="server" />
    <uc1:PHidden ID="HiddenPreFilters" runat="server" />
</asp:Content>
