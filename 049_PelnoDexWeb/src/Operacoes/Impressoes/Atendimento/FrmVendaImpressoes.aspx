<%@ Page Language="C#" CodeBehind="FrmVendaImpressoes.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Impressoes.Atendimento.FrmVendaImpressoes" MasterPageFile="~/Gui/Master/Pages/Sistema/WMImpressoes.Master" %>

