<%@ Page Language="C#" CodeBehind="FrmCad_PessoaFoneTipo.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Tabelas.FrmCad_PessoaFoneTipo" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

