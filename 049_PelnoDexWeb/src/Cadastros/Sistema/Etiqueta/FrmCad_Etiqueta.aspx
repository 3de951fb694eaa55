<%@ Page Language="C#" CodeBehind="FrmCad_Etiqueta.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Sistema.Etiqueta.FrmCad_Etiqueta" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

