<%@ Page Language="C#" CodeBehind="FrmCad_ClienteConsultaVO.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Cliente.Consultas.FrmCad_ClienteConsultaVO" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

