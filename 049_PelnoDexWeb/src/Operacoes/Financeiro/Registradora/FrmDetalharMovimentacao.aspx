<%@ Page Language="C#" CodeBehind="FrmDetalharMovimentacao.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.Registradora.FrmDetalharMovimentacao" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

