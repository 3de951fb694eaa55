<%@ Control Language="C#" CodeBehind="UcCartaoParcelaReceber.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.Operacoes.Financeiro.UcCartaoParcelaReceber" %>
<%@ Register Src="~/Gui/UserControls/Generic/UcGridUnpersistent.ascx" TagPrefix="uc" TagName="UcGridUnpersistent" %>

<uc:UcGridUnpersistent ID="entityDependenciesGrid" runat="server" />
