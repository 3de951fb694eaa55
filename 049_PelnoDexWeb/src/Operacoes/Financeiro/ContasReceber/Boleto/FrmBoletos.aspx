<%@ Page Language="C#" CodeBehind="FrmBoletos.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Boleto.FrmBoletos" MasterPageFile="~/Operacoes/Financeiro/ContasReceber/Master/Pages/WMContaReceberConsulta.Master" %>

