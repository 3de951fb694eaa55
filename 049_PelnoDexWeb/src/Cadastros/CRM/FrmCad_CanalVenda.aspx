<%@ Page Language="C#" CodeBehind="FrmCad_CanalVenda.aspx.cs" Inherits="PelnoDex.Web.Cadastros.CRM.FrmCad_CanalVenda" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

