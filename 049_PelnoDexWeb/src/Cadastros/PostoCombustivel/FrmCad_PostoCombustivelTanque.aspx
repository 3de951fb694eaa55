<%@ Page Language="C#" CodeBehind="FrmCad_PostoCombustivelTanque.aspx.cs" Inherits="PelnoDex.Web.Cadastros.PostoCombustivel.FrmCad_PostoCombustivelTanque" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

