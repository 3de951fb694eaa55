<%@ Page Language="C#" CodeBehind="Widget_ClienteUltimasVendasQuantidade.aspx.cs" Inherits="PelnoDex.Web.Widget.Cliente.Widget_ClienteUltimasVendasQuantidade" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

