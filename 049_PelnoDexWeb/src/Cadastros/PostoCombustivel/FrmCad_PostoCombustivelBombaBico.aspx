<%@ Page Language="C#" CodeBehind="FrmCad_PostoCombustivelBombaBico.aspx.cs" Inherits="PelnoDex.Web.Cadastros.PostoCombustivel.FrmCad_PostoCombustivelBombaBico" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

