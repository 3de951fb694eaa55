<%@ Page Language="C#" CodeBehind="Widget_DocumentosRecibidos.aspx.cs" Inherits="PelnoDex.Web.Widget.Home.Widget_DocumentosRecibidos" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

