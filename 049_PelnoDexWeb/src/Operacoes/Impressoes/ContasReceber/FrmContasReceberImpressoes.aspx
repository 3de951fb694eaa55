<%@ Page Language="C#" CodeBehind="FrmContasReceberImpressoes.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Impressoes.ContasReceber.FrmContasReceberImpressoes" MasterPageFile="~/Gui/Master/Pages/Sistema/WMImpressoes.Master" %>

