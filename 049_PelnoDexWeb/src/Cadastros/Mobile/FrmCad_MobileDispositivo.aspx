<%@ Page Language="C#" CodeBehind="FrmCad_MobileDispositivo.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Mobile.FrmCad_MobileDispositivo" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

