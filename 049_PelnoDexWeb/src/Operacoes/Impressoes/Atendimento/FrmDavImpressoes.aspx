<%@ Page Language="C#" CodeBehind="FrmDavImpressoes.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Impressoes.Atendimento.FrmDavImpressoes" MasterPageFile="~/Gui/Master/Pages/Sistema/WMImpressoes.Master" %>

