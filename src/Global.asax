<%@ Application Codebehind="Global.asax.cs" Inherits="Quanlixe.MvcApplication" Language="C#" %>
