<%@ Page Language="C#" CodeBehind="FrmCad_Convenio.aspx.cs" Inherits="PelnoDex.Web.Cadastros.CRM.FrmCad_Convenio" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

