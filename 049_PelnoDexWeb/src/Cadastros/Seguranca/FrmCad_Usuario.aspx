<%@ Page Language="C#" CodeBehind="FrmCad_Usuario.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Seguranca.FrmCad_Usuario" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

