<%@ Page Language="C#" CodeBehind="FrmCad_Estado.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Tabelas.FrmCad_Estado" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

