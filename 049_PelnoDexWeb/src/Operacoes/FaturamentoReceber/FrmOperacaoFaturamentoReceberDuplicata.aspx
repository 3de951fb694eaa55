<%@ Page Language="C#" CodeBehind="FrmOperacaoFaturamentoReceberDuplicata.aspx.cs" Inherits="PelnoDex.Web.Operacoes.FaturamentoReceber.FrmOperacaoFaturamentoReceberDuplicata" MasterPageFile="~/Operacoes/FaturamentoReceber/Master/Pages/WMOperacaoFaturamentoReceberDocumento.Master" %>

