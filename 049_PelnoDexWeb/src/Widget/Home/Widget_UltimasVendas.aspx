<%@ Page Language="C#" CodeBehind="Widget_UltimasVendas.aspx.cs" Inherits="PelnoDex.Web.Widget.Home.Widget_UltimasVendas" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

