<%@ Page Language="C#" CodeBehind="FrmAtendimentoFaturamentoDinheiro.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Atendimento.Faturamento.FrmAtendimentoFaturamentoDinheiro" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

