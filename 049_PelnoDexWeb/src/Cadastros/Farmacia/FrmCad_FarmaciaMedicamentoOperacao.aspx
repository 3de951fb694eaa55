<%@ Page Language="C#" CodeBehind="FrmCad_FarmaciaMedicamentoOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Farmacia.FrmCad_FarmaciaMedicamentoOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <uc1:PTextBox ID="txtDescricao" runat="server" />
    <uc1:PTextBox ID="txtApresentacao" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtcFarmaciaLaboratorio" runat="server" />
    <uc1:PTextBox ID="txtNomeLaboratorio" runat="server" />
    <ext:CompositeField ID="CompositeField2" runat="server" />
    <uc1:PEntitySearchField ID="txtcFarmaciaPrincipioAtivo" runat="server" />
    <uc1:PTextBox ID="txtNomePrincipioAtivo" runat="server" />
    <uc1:PTextBox ID="txtTipoPreco" runat="server" />
    <uc1:PTextBox ID="txtTipoLista" runat="server" />
    <uc1:PCheckBox ID="ckbGenerico" runat="server" />
    <uc1:PTextBox ID="txtRegistroMS" runat="server" />
    <uc1:PTextBox ID="txtRegistroAnvisa" runat="server" />
    <uc1:PTextBox ID="txtPortaria" runat="server" />
    <uc1:PDateBox ID="txtDtVigencia" runat="server" />
    <uc1:PDateBox ID="txtDtAtualizacao" runat="server" />
    <uc1:PTextBox ID="txtEAN" runat="server" />
    <uc1:PPanel ID="Panel1" runat="server" />
    <uc1:PTextBox ID="txtPrecoMaxICMS19" runat="server" />
    <uc1:PTextBox ID="txtPrecoMaxICMS18" runat="server" />
    <uc1:PTextBox ID="txtPrecoMaxICMS17" runat="server" />
    <uc1:PTextBox ID="txtPrecoMaxICMS12" runat="server" />
    <uc1:PTextBox ID="txtPrecoFabricaICMS19" runat="server" />
    <uc1:PTextBox ID="txtPrecoFabricaICMS18" runat="server" />
    <uc1:PTextBox ID="txtPrecoFabricaICMS17" runat="server" />
    <uc1:PTextBox ID="txtPrecoFabricaICMS12" runat="server" />
</asp:Content>
