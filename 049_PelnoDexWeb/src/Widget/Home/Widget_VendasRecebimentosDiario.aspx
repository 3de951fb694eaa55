<%@ Page Language="C#" CodeBehind="VendasRecebimentosDiario.aspx.cs" Inherits="PelnoDex.Web.Widget.Home.Widget_VendasRecebimentosDiario" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

