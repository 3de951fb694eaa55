<%@ Page Language="C#" CodeBehind="FrmCad_EFD_VersaoLayoutICMSIPI.aspx.cs" Inherits="PelnoDex.Web.Cadastros.EFD.Tabelas.FrmCad_EFD_VersaoLayoutICMSIPI" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

