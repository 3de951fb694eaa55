<%@ Page Language="C#" CodeBehind="FrmCad_ClienteConsultaOperacao.aspx.cs" Inherits="PelnoDex.Web.Mobile.Consulta.Cliente.FrmCad_ClienteConsultaOperacao" MasterPageFile="~/Mobile/Gui/Master/Pages/WMCadastroOperacao.Master" %>

