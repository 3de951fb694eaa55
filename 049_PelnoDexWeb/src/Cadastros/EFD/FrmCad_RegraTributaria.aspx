<%@ Page Language="C#" CodeBehind="FrmCad_RegraTributaria.aspx.cs" Inherits="PelnoDex.Web.Cadastros.EFD.FrmCad_RegraTributaria" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

