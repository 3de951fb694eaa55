<%@ Page Language="C#" CodeBehind="FrmConsulta_EFD_CEST.aspx.cs" Inherits="PelnoDex.Web.Consultas.EFD.FrmConsulta_EFD_CEST" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

