<%@ Page Language="C#" CodeBehind="FrmAtendimentoFaturamentoDuplicata.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Atendimento.Faturamento.FrmAtendimentoFaturamentoDuplicata" MasterPageFile="~/Operacoes/Atendimento/Faturamento/Master/Pages/WMAtendimentoFaturamentoDocumento.Master" %>

