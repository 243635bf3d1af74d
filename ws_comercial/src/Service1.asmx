<%@ WebService Language="C#" CodeBehind="Service1.asmx.cs" Class="ws_comercial.Service1" %>
