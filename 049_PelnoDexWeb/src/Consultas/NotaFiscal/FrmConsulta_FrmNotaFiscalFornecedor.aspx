<%@ Page Language="C#" CodeBehind="FrmConsulta_FrmNotaFiscalFornecedor.aspx.cs" Inherits="PelnoDex.Web.Consultas.NotaFiscal.FrmConsulta_FrmNotaFiscalFornecedor" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

