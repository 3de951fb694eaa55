<%@ Page Language="C#" CodeBehind="FrmConsulta_Operacao.aspx.cs" Inherits="PelnoDex.Web.Consultas.Operacao.FrmConsulta_Operacao" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

