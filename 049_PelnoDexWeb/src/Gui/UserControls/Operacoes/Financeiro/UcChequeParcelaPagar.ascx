<%@ Control Language="C#" CodeBehind="UcChequeParcelaPagar.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.Operacoes.Financeiro.UcChequeParcelaPagar" %>
<%@ Register Src="~/Gui/UserControls/Generic/UcGridUnpersistent.ascx" TagPrefix="uc" TagName="UcGridUnpersistent" %>

<uc:UcGridUnpersistent ID="entityDependenciesGrid" runat="server" />
