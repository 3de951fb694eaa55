<%@ Page Language="C#" CodeBehind="FrmCad_Veiculo.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Veiculo.FrmCad_Veiculo" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

