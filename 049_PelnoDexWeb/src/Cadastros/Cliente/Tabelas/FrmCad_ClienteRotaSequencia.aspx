<%@ Page Language="C#" CodeBehind="FrmCad_ClienteRotaSequencia.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Cliente.Tabelas.FrmCad_ClienteRotaSequencia" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

