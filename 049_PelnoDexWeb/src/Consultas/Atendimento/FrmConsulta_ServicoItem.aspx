<%@ Page Language="C#" CodeBehind="FrmConsulta_ServicoItem.aspx.cs" Inherits="PelnoDex.Web.Consultas.Atendimento.FrmConsulta_ServicoItem" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

