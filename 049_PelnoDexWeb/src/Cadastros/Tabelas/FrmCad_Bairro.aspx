<%@ Page Language="C#" CodeBehind="FrmCad_Bairro.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Tabelas.FrmCad_Bairro" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

