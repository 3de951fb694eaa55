<%@ Page Language="C#" CodeBehind="FrmDetalharMovimentacao.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.Credito.FrmDetalharMovimentacao" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

