<%@ Page Language="C#" CodeBehind="FrmCad_ClienteConsulta.aspx.cs" Inherits="PelnoDex.Web.Mobile.Consulta.Cliente.FrmCad_ClienteConsulta" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

