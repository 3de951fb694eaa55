<%@ Page Language="C#" CodeBehind="FrmCad_AssistentePdv.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Atendimento.FrmCad_AssistentePdv" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <uc1:PButton ID="btnConfirmar" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <ext:CompositeField ID="CompositeField3" runat="server" />
    <uc1:PEntitySearchField ID="txtEmpresa" runat="server" />
    <uc1:PTextBox ID="txtEmpresaDescricao" runat="server" />
    <ext:DisplayField ID="displayField1" runat="server" />
    <ext:CompositeField ID="CompositeField2" runat="server" />
    <uc1:PEntitySearchField ID="txtUsuario" runat="server" />
    <uc1:PTextBox ID="txtUsuarioDescricao" runat="server" />
    <uc1:PTextBox ID="txtNomeUsuario" runat="server" />
    <uc1:PTextBox ID="txtLoginUsuario" runat="server" />
    <uc1:PTextBox ID="txtSenhaUsuario" runat="server" />
    <uc1:PTextBox ID="txtConfirmarSenhaUsuario" runat="server" />
    <ext:DisplayField ID="displayField2" runat="server" />
    <ext:CompositeField ID="CompositeField4" runat="server" />
    <uc1:PEntitySearchField ID="txtRegistradora" runat="server" />
    <uc1:PTextBox ID="txtRegistradoraDescricao" runat="server" />
    <uc1:PTextBox ID="txtDescricaoRegistradora" runat="server" />
    <uc1:PTextBox ID="txtSenhaRegistradora" runat="server" />
    <ext:DisplayField ID="displayField3" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtTesouraria" runat="server" />
    <uc1:PTextBox ID="txtTesourariaDescricao" runat="server" />
    <ext:DisplayField ID="displayField4" runat="server" />
    <ext:CompositeField ID="CompositeField5" runat="server" />
    <uc1:PEntitySearchField ID="txtVendedor" runat="server" />
    <uc1:PTextBox ID="txtVendedorDescricao" runat="server" />
    <ext:DisplayField ID="displayField5" runat="server" />
    <uc1:PCheckBox ID="chkCancelarPreVenda" runat="server" />
</asp:Content>
