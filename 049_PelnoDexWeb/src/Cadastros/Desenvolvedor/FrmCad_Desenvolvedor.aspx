<%@ Page Language="C#" CodeBehind="FrmCad_Desenvolvedor.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Desenvolvedor.FrmCad_Desenvolvedor" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

