<%@ Page Language="C#" CodeBehind="FrmFinanceiroImpressoes.cs" Inherits="PelnoDex.Web.Operacoes.Impressoes.ReciboImpressao.FrmFinanceiroImpressoes" MasterPageFile="~/Gui/Master/Pages/Sistema/WMImpressoes.Master" %>

