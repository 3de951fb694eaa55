<%@ Page Language="C#" CodeBehind="FrmDuplicatas.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Duplicata.FrmDuplicatas" MasterPageFile="~/Operacoes/Financeiro/ContasReceber/Master/Pages/WMContaReceberConsulta.Master" %>

