<%@ Page Language="C#" CodeBehind="FrmSPEDContribuicoes.aspx.cs" Inherits="PelnoDex.Web.Operacoes.EFD.FrmSPEDContribuicoes" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:Viewport ID="viewPort" runat="server" />
    <uc1:PTabPanel ID="tabPanel" runat="server" />
    <uc1:PPanel ID="panelRealizarRemessa" runat="server" />
    <ext:Toolbar ID="toolbarPrintBoleto" runat="server" />
    <ext:RadioGroup ID="groupDatas" runat="server" />
    <ext:Radio ID="radioDataEmissao" runat="server" />
    <ext:Radio ID="radioDataAutorizacao" runat="server" />
    <uc1:PDateBox ID="txtDataInicial" runat="server" />
    <uc1:PDateBox ID="txtDataFinal" runat="server" />
    <uc1:PDateBox ID="txtDataAutorizacaoInicial" runat="server" />
    <uc1:PDateBox ID="txtDataAutorizacaoFinal" runat="server" />
    <uc1:PComboBox ID="cmbVersaoLayout" runat="server" />
    <uc1:PComboBox ID="cmbTipoEscrituracao" runat="server" />
    <uc1:PTextBox ID="txtReciboAnterior" runat="server" />
    <ext:CompositeField ID="CompositeField18" runat="server" />
    <uc1:PEntitySearchField ID="txtContaContabil" runat="server" />
    <uc1:PTextBox ID="txtContaContabilDescricao" runat="server" />
    <uc1:PComboBox ID="cmbCodIncidenciaTributaria" runat="server" />
    <uc1:PComboBox ID="cmbCodTipoContribuicao" runat="server" />
    <uc1:PComboBox ID="cmbIndicadorApropriacaoCredito" runat="server" />
    <uc1:PComboBox ID="cmbIndicadorRegimeCumulativo" runat="server" />
    <uc1:PTextBox ID="txtPisSaldoAnterior" runat="server" />
    <uc1:PTextBox ID="txtCofinsSaldoAnterior" runat="server" />
    <uc1:PCheckBox ID="chkIsIgnorarItemsSemCredito" runat="server" />
    <uc1:PCheckBox ID="chkIsPreencherC170ParaTodasNFs" runat="server" />
    <uc1:PCheckBox ID="chkIsIgnorarIpi" runat="server" />
    <uc1:PCheckBox ID="chkIsIgnorarIcmsSt" runat="server" />
    <uc1:PCheckBox ID="chkIsAdicionarIpiValorMercadoria" runat="server" />
    <uc1:PCheckBox ID="chkIsAdicionarIcmsStValorMercadoria" runat="server" />
    <uc1:PCheckBox ID="chkIsAdicionarFcpValorMercadoria" runat="server" />
    <uc1:PCheckBox ID="chkIsAdicionarFcpStValorMercadoria" runat="server" />
    <uc1:PCheckBox ID="chkIsAdicionarIcmsValorDesconto" runat="server" />
    <uc1:PHidden ID="HiddenRemessa" runat="server" />
</asp:Content>
