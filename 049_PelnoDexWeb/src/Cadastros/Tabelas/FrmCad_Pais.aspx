<%@ Page Language="C#" CodeBehind="FrmCad_Pais.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Tabelas.FrmCad_Pais" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

