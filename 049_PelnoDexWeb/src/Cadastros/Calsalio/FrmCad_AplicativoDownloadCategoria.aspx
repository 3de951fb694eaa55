<%@ Page Language="C#" CodeBehind="FrmCad_AplicativoDownloadCategoria.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Calsalio.FrmCad_AplicativoDownloadCategoria" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

