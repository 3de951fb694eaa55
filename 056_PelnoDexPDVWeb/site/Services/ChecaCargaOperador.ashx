<%@ WebHandler Language="C#" Class="PelnoDex.PDV.Web.Services.ChecaCargaOperador" %>
