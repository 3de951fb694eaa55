<%@ Control Language="C#" CodeBehind="UcGridUnpersistent.cs" Inherits="PelnoDex.Web.Gui.UserControls.Operacoes.Financeiro.UcChequeParcelaReceber" %>
<%@ Register Src="~/Gui/UserControls/Generic/UcGridUnpersistent.ascx" TagPrefix="uc" TagName="UcGridUnpersistent" %>

<uc:UcGridUnpersistent ID="entityDependenciesGrid" runat="server" />
