<%@ Page Language="C#" CodeBehind="FrmCad_FarmaciaLaboratorio.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Farmacia.FrmCad_FarmaciaLaboratorio" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

