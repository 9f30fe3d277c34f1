<%@ Page Language="C#" AutoEventWireup="true" Inherits="BelnoNex.BasicSimulator" %>
<!DOCTYPE html>
<html>
<head>
    <title>MineNo - Simulator</title>
</head>
<body>
    <%= BelnoNex.BasicSimulator.AddScripts() %>
</body>
</html>
