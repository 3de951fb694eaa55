<%@ Page Language="C#" CodeBehind="FrmCad_ClienteTipo.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Cliente.Tabelas.FrmCad_ClienteTipo" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

