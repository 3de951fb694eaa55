<%@ Page Language="C#" CodeBehind="FrmNotaFiscalTransporteOperacao.aspx.cs" Inherits="PelnoDex.Web.Operacoes.NotaFiscal.Transporte.FrmNotaFiscalTransporteOperacao" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

