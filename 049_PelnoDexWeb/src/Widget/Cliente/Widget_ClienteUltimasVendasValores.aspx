<%@ Page Language="C#" CodeBehind="WidgetClienteUltimasVendasValores.aspx.cs" Inherits="PelnoDex.Web.Widget.Cliente.Widget_ClienteUltimasVendasValores" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

