<%@ Page Language="C#" CodeBehind="FrmCheques.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Cheque.FrmCheques" MasterPageFile="~/Operacoes/Financeiro/ContasPagar/Master/Pages/WMContaPagarConsulta.Master" %>

