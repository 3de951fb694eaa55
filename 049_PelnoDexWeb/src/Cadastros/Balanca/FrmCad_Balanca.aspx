<%@ Page Language="C#" CodeBehind="FrmCad_Balanca.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Balanca.FrmCad_Balanca" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

