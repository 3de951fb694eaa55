<%@ Page Language="C#" CodeBehind="InserirCheques.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Cheque.FrmInserirCheques" MasterPageFile="~/Operacoes/Financeiro/ContasPagar/Master/Pages/WMContaPagarInserir.Master" %>

