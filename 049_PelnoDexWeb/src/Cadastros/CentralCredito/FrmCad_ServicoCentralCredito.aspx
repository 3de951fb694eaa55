<%@ Page Language="C#" CodeBehind="FrmCad_ServicoCentralCredito.aspx.cs" Inherits="PelnoDex.Web.Cadastros.CentralCredito.FrmCad_ServicoCentralCredito" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

