<%@ Page Language="C#" CodeBehind="FrmCad_Departamento.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Balanca.FrmCad_Departamento" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

