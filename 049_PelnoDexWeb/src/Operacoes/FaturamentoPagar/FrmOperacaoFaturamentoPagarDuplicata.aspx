<%@ Page Language="C#" CodeBehind="FrmOperacaoFaturamentoPagarDuplicata.aspx.cs" Inherits="PelnoDex.Web.Operacoes.FaturamentoPagar.FrmOperacaoFaturamentoPagarDuplicata" MasterPageFile="~/Operacoes/FaturamentoPagar/Master/Pages/WMOperacaoFaturamentoPagarDocumento.Master" %>

