<%@ Page Language="C#" CodeBehind="FrmCad_CertificadoDigital.aspx.cs" Inherits="PelnoDex.Web.Cadastros.EFD.FrmCad_CertificadoDigital" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

