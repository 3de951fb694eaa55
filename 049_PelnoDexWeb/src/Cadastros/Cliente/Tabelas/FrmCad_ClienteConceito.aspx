<%@ Page Language="C#" CodeBehind="FrmCad_ClienteConceito.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Cliente.Tabelas.FrmCad_ClienteConceito" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

