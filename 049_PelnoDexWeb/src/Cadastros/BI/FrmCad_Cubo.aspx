<%@ Page Language="C#" CodeBehind="FrmCad_Cubo.aspx.cs" Inherits="PelnoDex.Web.Cadastros.BI.FrmCad_Cubo" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

