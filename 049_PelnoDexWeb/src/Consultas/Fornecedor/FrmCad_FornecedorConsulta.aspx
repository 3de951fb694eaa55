<%@ Page Language="C#" CodeBehind="FrmCad_FornecedorConsulta.aspx.cs" Inherits="PelnoDex.Web.Consultas.Fornecedor.FrmCad_FornecedorConsulta" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

