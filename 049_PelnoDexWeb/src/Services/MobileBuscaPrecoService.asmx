<%@ WebService Language="C#" CodeBehind="MobileBuscaPrecoService.asmx.cs" Class="PelnoDex.Web.Services.MobileBuscaPrecoService" %>
