<%@ Page Language="C#" CodeBehind="FrmLoadReport.aspx.cs" Inherits="PelnoDex.Web.Relatorios.FrmLoadReport" MasterPageFile="~/Relatorios/Master/WMReport.Master" %>

