<%@ Application Inherits="RazorApp.MvcApplication" Language="C#" %>
