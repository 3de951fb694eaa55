<%@ Page Language="C#" CodeBehind="FrmCad_CuboOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.BI.FrmCad_CuboOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <uc1:PComboBox ID="cmbCubo" runat="server" />
</asp:Content>
