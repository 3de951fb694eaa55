<%@ Page Language="C#" CodeBehind="FrmCheques.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Cheque.FrmCheques" MasterPageFile="~/Operacoes/Financeiro/ContasReceber/Master/Pages/WMContaReceberConsulta.Master" %>

