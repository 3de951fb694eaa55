<%@ Page Language="C#" CodeBehind="FrmCad_Projeto.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Projeto.FrmCad_Projeto" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

