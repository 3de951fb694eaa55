<%@ Page Language="C#" CodeBehind="FrmConsulta_EventoLote.aspx.cs" Inherits="PelnoDex.Web.Consultas.Evento.FrmConsulta_EventoLote" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

