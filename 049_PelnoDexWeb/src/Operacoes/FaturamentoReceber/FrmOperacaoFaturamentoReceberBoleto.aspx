<%@ Page Language="C#" CodeBehind="FrmOperacaoFaturamentoReceberBoleto.aspx.cs" Inherits="PelnoDex.Web.Operacoes.FaturamentoReceber.FrmOperacaoFaturamentoReceberBoleto" MasterPageFile="~/Operacoes/FaturamentoReceber/Master/Pages/WMOperacaoFaturamentoReceberDocumento.Master" %>

