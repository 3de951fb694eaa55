<%@ Page Language="C#" CodeBehind="FrmCad_Relatorio.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Sistema.Relatorio.FrmCad_Relatorio" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

