<%@ Page Language="C#" CodeBehind="FrmConsulta_FrmContratoCalsalio.aspx.cs" Inherits="PelnoDex.Web.Consultas.Calsalio.FrmConsulta_FrmContratoCalsalio" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

