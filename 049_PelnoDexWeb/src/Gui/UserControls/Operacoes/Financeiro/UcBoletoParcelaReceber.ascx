<%@ Control Language="C#" CodeBehind="UcBoletoParcelaReceber.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.Operacoes.Financeiro.UcBoletoParcelaReceber" %>
<%@ Register Src="~/Gui/UserControls/Generic/UcGridUnpersistent.ascx" TagPrefix="uc" TagName="UcGridUnpersistent" %>

<uc:UcGridUnpersistent ID="entityDependenciesGrid" runat="server" />
