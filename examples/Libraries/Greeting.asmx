<%@ WebService Language="C#" Class="Libraries.GreetingService" %>
