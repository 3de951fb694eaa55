<%@ Page Language="C#" CodeBehind="FrmCad_EFD_MensagemNFe.aspx.cs" Inherits="PelnoDex.Web.Cadastros.EFD.Tabelas.FrmCad_EFD_MensagemNFe" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

