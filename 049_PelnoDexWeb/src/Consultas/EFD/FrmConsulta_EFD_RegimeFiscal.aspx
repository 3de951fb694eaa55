<%@ Page Language="C#" CodeBehind="FrmConsulta_EFD_RegimeFiscal.aspx.cs" Inherits="PelnoDex.Web.Consultas.EFD.FrmConsulta_EFD_RegimeFiscal" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

