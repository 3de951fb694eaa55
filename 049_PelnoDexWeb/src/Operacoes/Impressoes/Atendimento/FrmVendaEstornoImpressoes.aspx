<%@ Page Language="C#" CodeBehind="FrmVendaEstornoImpressoes.cs" Inherits="PelnoDex.Web.Operacoes.Impressoes.Atendimento.FrmVendaEstornoImpressoes" MasterPageFile="~/Gui/Master/Pages/Sistema/WMImpressoes.Master" %>

