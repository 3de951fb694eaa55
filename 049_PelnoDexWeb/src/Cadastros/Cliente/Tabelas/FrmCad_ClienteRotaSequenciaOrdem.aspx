<%@ Page Language="C#" CodeBehind="FrmCad_ClienteRotaSequenciaOrdem.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Cliente.Tabelas.FrmCad_ClienteRotaSequenciaOrdem" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

