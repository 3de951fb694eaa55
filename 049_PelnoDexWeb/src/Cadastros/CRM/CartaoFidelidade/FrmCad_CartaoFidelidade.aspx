<%@ Page Language="C#" CodeBehind="FrmCad_CartaoFidelidade.aspx.cs" Inherits="PelnoDex.Web.Cadastros.CRM.CartaoFidelidade.FrmCad_CartaoFidelidade" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

