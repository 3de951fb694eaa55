<%@ Page Language="C#" CodeBehind="FrmOperacaoFaturamentoPagarDinheiro.aspx.cs" Inherits="PelnoDex.Web.Operacoes.FaturamentoPagar.FrmOperacaoFaturamentoPagarDinheiro" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

