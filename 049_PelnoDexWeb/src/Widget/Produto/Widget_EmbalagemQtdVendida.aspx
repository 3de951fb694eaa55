<%@ Page Language="C#" CodeBehind="Widget_EmbalagemQtdVendida.aspx.cs" Inherits="PelnoDex.Web.Widget.Produto.Widget_EmbalagemQtdVendida" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

