<%@ Page Language="C#" CodeBehind="FrmCad_Municipio.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Tabelas.FrmCad_Municipio" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

