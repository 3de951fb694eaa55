<%@ Page Language="C#" CodeBehind="FrmCad_Empresa.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Empresa.FrmCad_Empresa" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

