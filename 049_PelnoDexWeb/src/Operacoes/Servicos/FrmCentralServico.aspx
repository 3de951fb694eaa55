<%@ Page Language="C#" CodeBehind="FrmCentralServico.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Servicos.FrmCentralServico" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <uc1:PPanel ID="pnlAtivarEnvioEmail" runat="server" />
    <uc1:PCheckBox ID="chkAtivarEnvioEmail" runat="server" />
    <uc1:PButton ID="btnAtivarEnvioEmail" runat="server" />
    <uc1:PPanel ID="pnlAtivarEnvioRalbeto" runat="server" />
    <uc1:PCheckBox ID="chkAtivarEnvioRalbeto" runat="server" />
    <uc1:PButton ID="btnAtivarEnvioRalbeto" runat="server" />
    <uc1:PPanel ID="pnlAtivarAniversario" runat="server" />
    <uc1:PCheckBox ID="chkAtivarAniversario" runat="server" />
    <uc1:PCheckBox ID="chkAtivarAniversarioEmail" runat="server" />
    <uc1:PCheckBox ID="chkAtivarAniversarioRalbeto" runat="server" />
    <uc1:PButton ID="btnAtivarAniversario" runat="server" />
    <uc1:PPanel ID="pnlImpressaoComandaAutomatico" runat="server" />
    <uc1:PCheckBox ID="chkImpressaoComandaAutomatico" runat="server" />
    <uc1:PButton ID="btnImpressaoComandaAutomatico" runat="server" />
    <uc1:PPanel ID="pnlAtivarEncerramentoPromocao" runat="server" />
    <uc1:PCheckBox ID="chkAtivarEncerramentoPromocao" runat="server" />
    <uc1:PButton ID="btnAtivarEncerramentoPromocao" runat="server" />
    <uc1:PPanel ID="pnlAtivarBackup" runat="server" />
    <uc1:PCheckBox ID="chkAtivarBackup" runat="server" />
    <uc1:PButton ID="btnAtivarBackup" runat="server" />
    <uc1:PPanel ID="pnlAtivarContasReceberVenceHoje" runat="server" />
    <uc1:PCheckBox ID="chkAtivarContasReceberVenceHoje" runat="server" />
    <uc1:PCheckBox ID="chkAtivarContasReceberVenceHojeEmail" runat="server" />
    <uc1:PCheckBox ID="chkAtivarContasReceberVenceHojeRalbeto" runat="server" />
    <uc1:PButton ID="btnAtivarContasReceberVenceHoje" runat="server" />
    <uc1:PPanel ID="pnlTerminalComanda" runat="server" />
    <uc1:PCheckBox ID="chkTerminalComanda" runat="server" />
    <uc1:PButton ID="btnTerminalComanda" runat="server" />
    <uc1:PHidden ID="HiddenFilters" runat="server" />
    <uc2:UcConsulta ID="consulta" runat="server" />
</asp:Content>
