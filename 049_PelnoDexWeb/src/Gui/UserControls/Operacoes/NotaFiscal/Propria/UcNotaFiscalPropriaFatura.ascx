<%@ Control Language="C#" CodeBehind="UcNotaFiscalPropriaFatura.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.Operacoes.NotaFiscal.Propria.UcNotaFiscalPropriaFatura" %>

<uc1:PTextBox ID="txtFaturaDescricao" runat="server" />
<uc1:PDateBox ID="txtFaturaVencimento" runat="server" />
<uc1:PTextBox ID="txtFaturaValor" runat="server" />
<uc1:PWindow ID="windowFatura" runat="server" />
<uc1:PPanel ID="PPanel1" runat="server" />
<ext:Toolbar ID="windowFaturaToolbar" runat="server" />
<uc1:PButton ID="btnConfirmarFatura" runat="server" />
<uc1:PButton ID="btnCancelarFatura" runat="server" />
<uc1:PDateBox ID="txtFaturaDataInicial" runat="server" />
<uc1:PTextBox ID="txtFaturaParcelas" runat="server" />
<uc1:PTextBox ID="txtFaturaValorTotal" runat="server" />
<uc1:PPanel ID="pnlErrorNotification" runat="server" />
<uc1:PHidden ID="dependentPrimaryKey" runat="server" />
