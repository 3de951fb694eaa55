<%@ Page Language="C#" CodeBehind="FrmConciliacaoViaOfx.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.ContaBancaria.FrmConciliacaoViaOfx" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

