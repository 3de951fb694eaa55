<%@ Control Language="C#" CodeBehind="UcServicoItemComissaoRateio.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.Operacoes.Servico.UcServicoItemComissaoRateio" %>
<%@ Register Src="~/Gui/UserControls/Generic/UcGridUnpersistent.ascx" TagPrefix="uc" TagName="UcGridUnpersistent" %>

<ext:BorderLayout ID="LayoutPrincipal" runat="server" />
<uc1:PWindow ID="windowRateio" runat="server" />
<uc1:PPanel ID="pnlPrincipal" runat="server" />
<uc1:PButton ID="btnConfirmar" runat="server" />
<uc1:PButton ID="btnCancelar" runat="server" />
<uc1:PPanel ID="PPanel1" runat="server" />
<ext:ColumnLayout ID="ColumnLayout2" runat="server" />
<uc1:PPanel ID="PPanel" runat="server" />
<uc1:PHidden ID="hiddenServicoItem" runat="server" />
<ext:CompositeField ID="cpfVendedor" runat="server" />
<uc1:PEntitySearchField ID="txtVendedor" runat="server" />
<uc1:PTextBox ID="txtVendedorDescricao" runat="server" />
<uc1:PTextBox ID="txtPorcentagem" runat="server" />
<uc1:PPanel ID="PPanel2" runat="server" />
<uc1:PButton ID="btnAdicionar" runat="server" />
<uc1:PPanel ID="PnlRateios" runat="server" />
<uc:UcGridUnpersistent ID="GridRateio" runat="server" OnOnLoadGrid="LoadGrid" />
<uc1:PPanel ID="PPanel7" runat="server" />
<ext:ColumnLayout ID="ColumnLayout4" runat="server" />
<uc1:PPanel ID="PPanel8" runat="server" />
<uc1:PLabel ID="lblValorRestante" runat="server" />
<uc1:PLabel ID="LblTotalRateado" runat="server" />
<uc1:PLabel ID="lblValorTotalRateado" runat="server" />
