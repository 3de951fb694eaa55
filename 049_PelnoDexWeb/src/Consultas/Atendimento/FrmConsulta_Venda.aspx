<%@ Page Language="C#" CodeBehind="FrmConsulta_Venda.aspx.cs" Inherits="PelnoDex.Web.Consultas.Atendimento.FrmConsulta_Venda" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

