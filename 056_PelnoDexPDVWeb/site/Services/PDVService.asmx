<%@ WebService Language="C#" CodeBehind="PDVService.asmx.cs" Class="PelnoDex.PDV.Web.Services.PDVService" %>
