<%@ Page Language="C#" CodeBehind="Widget_ResumoVendasConfig.aspx.cs" Inherits="PelnoDex.Web.Widget.Config.Widget_ResumoVendasConfig" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

