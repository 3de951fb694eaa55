<%@ Page Language="C#" CodeBehind="FrmDetalharDuplicatas.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Duplicata.FrmDetalharDuplicatas" MasterPageFile="~/Operacoes/Financeiro/ContasPagar/Master/Pages/WMContaPagarDetalhar.Master" %>

