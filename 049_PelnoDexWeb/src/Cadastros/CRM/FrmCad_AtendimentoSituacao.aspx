<%@ Page Language="C#" CodeBehind="FrmCad_AtendimentoSituacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.CRM.FrmCad_AtendimentoSituacao" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

