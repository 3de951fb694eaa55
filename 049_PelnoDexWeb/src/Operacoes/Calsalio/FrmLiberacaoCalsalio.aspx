<%@ Page Language="C#" CodeBehind="FrmLiberacaoCalsalio.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Calsalio.FrmLiberacaoCalsalio" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:Viewport ID="viewPort" runat="server" />
    <uc1:PPanel ID="panelLiberacao" runat="server" />
    <uc1:PButton ID="btnConfirmarLiberacao" runat="server" />
    <uc1:PPanel ID="mesPanel" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtContrato" runat="server" />
    <uc1:PTextBox ID="txtContratoDescricao" runat="server" />
    <uc1:PComboBox ID="cmbPeriodo" runat="server" />
    <uc1:PTextBox ID="txtSenhaLiberacao" runat="server" />
</asp:Content>
