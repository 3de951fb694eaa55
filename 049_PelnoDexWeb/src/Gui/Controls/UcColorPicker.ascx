<%@ Control Language="C#" CodeBehind="UcColorPicker.ascx.cs" Inherits="PelnoDex.Web.Gui.Controls.UcColorPicker" %>

