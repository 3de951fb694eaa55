<%@ Page Language="C#" CodeBehind="FrmDuplicatas.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Duplicata.FrmDuplicatas" MasterPageFile="~/Operacoes/Financeiro/ContasPagar/Master/Pages/WMContaPagarConsulta.Master" %>

