<%@ Page Language="C#" CodeBehind="FrmConsulta_FrmPostoCombustivelBomba.aspx.cs" Inherits="PelnoDex.Web.Consultas.PostoCombustivel.FrmConsulta_FrmPostoCombustivelBomba" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

