<%@ Page Language="C#" CodeBehind="FrmGerarArquivoBalanca.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Estoque.FrmGerarArquivoBalanca" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc1:PComboBox ID="cmbBalancaLayout" runat="server" />
    <uc1:PCheckBox ID="checkBoxUsarCaminhoPadrao" runat="server" />
    <uc1:PFormButton ID="btnConfirmar" runat="server" />
    <uc1:PFormButton ID="btnVoltar" runat="server" />
</asp:Content>
