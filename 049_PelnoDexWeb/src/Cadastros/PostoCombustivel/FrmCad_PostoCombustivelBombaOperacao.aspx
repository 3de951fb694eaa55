<%@ Page Language="C#" CodeBehind="FrmCad_PostoCombustivelBombaOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.PostoCombustivel.FrmCad_PostoCombustivelBombaOperacao" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:Viewport ID="Viewport1" runat="server" />
    <uc1:PWindow ID="windowLacre" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <ext:Toolbar ID="WindowToolbar" runat="server" />
    <uc1:PButton ID="btnConfirmarLacre" runat="server" />
    <uc1:PButton ID="btnCancelarLacre" runat="server" />
    <uc1:PButton ID="btnVoltarLacre" runat="server" />
    <ext:ColumnLayout ID="ColumnLayout3" runat="server" />
    <uc1:PPanel ID="PPanel13" runat="server" />
    <uc1:PHidden ID="hiddenLacrePrimaryKey" runat="server" />
    <uc1:PTextBox ID="txtcPostoBombaLacre" runat="server" />
    <uc1:PTextBox ID="txtLacre" runat="server" />
    <uc1:PDateBox ID="txtData" runat="server" />
    <uc1:PPanel ID="PPanel2" runat="server" />
    <ext:Toolbar ID="Toolbar1" runat="server" />
    <uc1:PButton ID="btnConfirmar" runat="server" />
    <uc1:PButton ID="btnCancelar" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <ext:ColumnLayout ID="ColumnLayout1" runat="server" />
    <uc1:PPanel ID="PPanel3" runat="server" />
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <ext:CompositeField ID="CompositeField2" runat="server" />
    <uc1:PEntitySearchField ID="txtEmpresa" runat="server" />
    <uc1:PTextBox ID="txtEmpresaDescricao" runat="server" />
    <uc1:PTextBox ID="txtDescricao" runat="server" />
    <uc1:PTextBox ID="txtFabricante" runat="server" />
    <uc1:PHidden ID="hiddenBombaPrimaryKey" runat="server" />
    <uc1:PPanel ID="PPanel5" runat="server" />
    <uc1:PTextBox ID="txtModelo" runat="server" />
    <uc1:PTextBox ID="txtSerie" runat="server" />
    <uc1:PTextBox ID="txtMedicao" runat="server" />
    <uc1:PPanel ID="PPanel6" runat="server" />
    <uc1:PButton ID="btnIniciar" runat="server" />
    <uc1:PPanel ID="PPanel4" runat="server" />
    <ext:TabPanel ID="tabPanel" runat="server" />
    <uc1:PPanel ID="pnlLacres" runat="server" />
    <uc1:PHidden ID="gridLacresHiddenPreFilters" runat="server" />
    <ext:BorderLayout ID="BorderLayout1" runat="server" />
    <uc2:UcGridPanel ID="gridLacre" runat="server" />
    <uc1:PPanel ID="panelValores" runat="server" />
    <uc1:PButton ID="btnIncluirLacre" runat="server" />
    <uc1:PButton ID="btnEditarLacre" runat="server" />
    <uc1:PButton ID="btnExcluirLacre" runat="server" />
    <uc1:PButton ID="btnDetalharLacre" runat="server" />
</asp:Content>
