<%@ Page Language="C#" CodeBehind="FrmNotaFiscalFornecedorConferenciaCegaOperacao.aspx.cs" Inherits="PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor.FrmNotaFiscalFornecedorConferenciaCegaOperacao" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

