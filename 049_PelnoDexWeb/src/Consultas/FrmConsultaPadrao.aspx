<%@ Page Language="C#" CodeBehind="ConsultaCadastroPadrao.cs" Inherits="PelnoDex.Web.Consultas.FrmConsultaPadrao" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

