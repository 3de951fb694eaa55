<%@ WebService Language="C#" CodeBehind="EntitySearchFieldService.asmx.cs" Class="PelnoDex.Web.Services.EntitySearchFieldService" %>
