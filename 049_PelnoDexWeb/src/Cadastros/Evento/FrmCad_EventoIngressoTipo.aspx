<%@ Page Language="C#" CodeBehind="FrmCad_EventoIngressoTipo.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Evento.FrmCad_EventoIngressoTipo" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

