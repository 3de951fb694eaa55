<%@ Page Language="C#" CodeBehind="ResumoRegistradora.aspx.cs" Inherits="PelnoDex.Web.Widget.Home.Widget_ResumoRegistradora" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

