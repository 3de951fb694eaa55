<%@ Page Language="C#" CodeBehind="Widget_ClienteDocumentosRecebidos.aspx.cs" Inherits="PelnoDex.Web.Widget.Cliente.Widget_ClienteDocumentosRecibidos" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

