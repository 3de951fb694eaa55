<%@ Page Language="C#" CodeBehind="FrmNotaFiscalServicoFornecedorOperacao.aspx.cs" Inherits="PelnoDex.Web.Operacoes.NotaFiscal.Servico.FrmNotaFiscalServicoFornecedorOperacao" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

