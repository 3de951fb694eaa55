<%@ Page Language="C#" CodeBehind="FrmCartoes.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Cartao.FrmCartoes" MasterPageFile="~/Operacoes/Financeiro/ContasPagar/Master/Pages/WMContaPagarConsulta.Master" %>

