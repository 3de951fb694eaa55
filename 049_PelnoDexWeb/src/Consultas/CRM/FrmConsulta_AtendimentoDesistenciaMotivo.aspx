<%@ Page Language="C#" CodeBehind="FrmConsulta_AtendimentoDesistenciaMotivo.aspx.cs" Inherits="PelnoDex.Web.Consultas.CRM.FrmConsulta_AtendimentoDesistenciaMotivo" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

