<%@ Page Language="C#" CodeBehind="FrmCad_CredenciadoConsulta.aspx.cs" Inherits="PelnoDex.Web.Cadastros.CentralCredito.FrmCad_CredenciadoConsulta" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

