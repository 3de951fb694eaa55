<%@ Page Language="C#" CodeBehind="FrmCad_ClienteSegmento.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Cliente.Tabelas.FrmCad_ClienteSegmento" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

