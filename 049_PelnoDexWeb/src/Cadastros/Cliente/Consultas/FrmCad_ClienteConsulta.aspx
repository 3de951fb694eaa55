<%@ Page Language="C#" CodeBehind="FrmCad_ClienteConsulta.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Cliente.Consultas.FrmCad_ClienteConsulta" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

