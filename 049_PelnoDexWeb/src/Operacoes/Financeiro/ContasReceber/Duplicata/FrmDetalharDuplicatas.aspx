<%@ Page Language="C#" CodeBehind="FrmDetalharDuplicatas.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Duplicata.FrmDetalharDuplicatas" MasterPageFile="~/Operacoes/Financeiro/ContasReceber/Master/Pages/WMContaReceberDetalhar.Master" %>

