<%@ Page Language="C#" CodeBehind="FrmCartoes.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Cartao.FrmCartoes" MasterPageFile="~/Operacoes/Financeiro/ContasReceber/Master/Pages/WMContaReceberConsulta.Master" %>

