<%@ Page Language="C#" CodeBehind="FrmConsulta_FinanceiroRegistradoraAbertura.aspx.cs" Inherits="PelnoDex.Web.Consultas.Financeiro.Registradora.FrmConsulta_FinanceiroRegistradoraAbertura" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

