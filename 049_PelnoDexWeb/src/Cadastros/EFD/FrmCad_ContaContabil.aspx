<%@ Page Language="C#" CodeBehind="FrmCad_ContaContabil.aspx.cs" Inherits="PelnoDex.Web.Cadastros.EFD.FrmCad_ContaContabil" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

