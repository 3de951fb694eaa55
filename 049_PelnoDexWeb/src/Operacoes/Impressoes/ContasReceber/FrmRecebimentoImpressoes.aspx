<%@ Page Language="C#" CodeBehind="FrmRecebimentoImpressoes.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Impressoes.ContasReceber.FrmRecebimentoImpressoes" MasterPageFile="~/Gui/Master/Pages/Sistema/WMImpressoes.Master" %>

