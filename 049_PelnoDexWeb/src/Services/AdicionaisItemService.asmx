<%@ WebService Language="C#" CodeBehind="AdicionaisItemService.asmx.cs" Class="PelnoDex.Web.Services.AdicionaisItemService" %>
