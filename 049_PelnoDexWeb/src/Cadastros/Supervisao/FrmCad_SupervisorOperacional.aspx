<%@ Page Language="C#" CodeBehind="FrmCad_SupervisorOperacional.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Supervisao.FrmCad_SupervisorOperacional" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

