<%@ Page Language="C#" CodeBehind="FrmCad_Impressao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Sistema.Impressao.FrmCad_Impressao" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

