<%@ Page Language="C#" CodeBehind="FrmDistribuicaoCargaImpressoes.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Impressoes.Distribuidora.FrmDistribuicaoCargaImpressoes" MasterPageFile="~/Gui/Master/Pages/Sistema/WMImpressoes.Master" %>

