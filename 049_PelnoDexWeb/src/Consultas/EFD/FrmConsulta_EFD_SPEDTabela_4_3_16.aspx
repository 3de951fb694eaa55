<%@ Page Language="C#" CodeBehind="FrmConsulta_EFD_SPEDTabela_4_3_16.aspx.cs" Inherits="PelnoDex.Web.Consultas.EFD.FrmConsulta_EFD_SPEDTabela_4_3_16" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

