<%@ Page Language="C#" CodeBehind="FrmCad_AplicativoDownload.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Calsalio.FrmCad_AplicativoDownload" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

