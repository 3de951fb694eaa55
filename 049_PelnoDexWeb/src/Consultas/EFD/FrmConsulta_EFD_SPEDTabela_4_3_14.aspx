<%@ Page Language="C#" CodeBehind="FrmConsulta_EFD_SPEDTabela_4_3_14.aspx.cs" Inherits="PelnoDex.Web.Consultas.EFD.FrmConsulta_EFD_SPEDTabela_4_3_14" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

