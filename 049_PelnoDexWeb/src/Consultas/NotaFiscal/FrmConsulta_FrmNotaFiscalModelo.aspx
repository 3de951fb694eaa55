<%@ Page Language="C#" CodeBehind="FrmConsulta_FrmNotaFiscalModelo.aspx.cs" Inherits="PelnoDex.Web.Consultas.NotaFiscal.FrmConsulta_FrmNotaFiscalModelo" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

