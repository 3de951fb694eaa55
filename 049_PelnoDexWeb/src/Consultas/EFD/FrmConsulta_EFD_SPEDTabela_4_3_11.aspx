<%@ Page Language="C#" CodeBehind="FrmConsulta_EFD_SPEDTabela_4_3_11.aspx.cs" Inherits="PelnoDex.Web.Consultas.EFD.FrmConsulta_EFD_SPEDTabela_4_3_11" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

