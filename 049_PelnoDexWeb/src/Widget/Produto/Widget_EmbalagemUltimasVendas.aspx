<%@ Page Language="C#" CodeBehind="Widget_EmbalagemUltimasVendas.aspx.cs" Inherits="PelnoDex.Web.Widget.Produto.Widget_EmbalagemUltimasVendas" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

