<%@ Page Language="C#" CodeBehind="FrmCad_MetaMensal.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Atendimento.FrmCad_MetaMensal" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

