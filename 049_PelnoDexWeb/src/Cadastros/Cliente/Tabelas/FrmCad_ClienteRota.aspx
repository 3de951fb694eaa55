<%@ Page Language="C#" CodeBehind="FrmCad_ClienteRota.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Cliente.Tabelas.FrmCad_ClienteRota" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

