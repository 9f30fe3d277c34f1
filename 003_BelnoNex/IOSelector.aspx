<%@ Page Language="C#" AutoEventWireup="true" Inherits="BelnoNex.IOSelector" %>
<!DOCTYPE html>
<html>
<head>
    <title>MineNo - IO source</title>
</head>
<body>
    <%= BelnoNex.IOSelector.AddScripts() %>
</body>
</html>
