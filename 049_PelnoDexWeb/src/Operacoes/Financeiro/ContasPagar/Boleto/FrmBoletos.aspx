<%@ Page Language="C#" CodeBehind="FrmBoletos.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Boleto.FrmBoletos" MasterPageFile="~/Operacoes/Financeiro/ContasPagar/Master/Pages/WMContaPagarConsulta.Master" %>

