<%@ Page Language="C#" CodeBehind="FrmCad_ClienteRegiao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Cliente.Tabelas.FrmCad_ClienteRegiao" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

