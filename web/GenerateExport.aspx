<%@ Page Language="C#" AutoEventWireup="true" Inherits="GenerateExport" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Activation Server</title>
    <link rel="stylesheet" type="text/css" href="css/as.css" />
    <script type="text/javascript" src="js/as.js"></script>
</head>
<body>
    <form id="Form1" runat="server">
        <div class="content">
            <asp:Label ID="lblError" runat="server" CssClass="error" />
            <div class="Section">
                <asp:Image ID="ImageProgressbar" runat="server" ImageUrl="pagecontent/img/pseudo.png" AlternateText="..." />
                <asp:Label ID="LabelStatus" runat="server" />
                <asp:TextBox ID="TextBoxPath" runat="server" ReadOnly="true" style="display:none" />
                <asp:HyperLink ID="HyperLinkDown" runat="server" style="display:none" />
            </div>
            <div class="Buttons">
                <input type="button" id="BtnDownload" runat="server" style="display:none" onclick="location.href = asField('HyperLinkDown').href" />
                <input type="button" id="btnBack" runat="server" onclick="history.back()" />
            </div>
            <asp:HiddenField ID="hfExportType" runat="server" />
        </div>
        <script type="text/javascript">
            // The export runs through AjaxPro: DoExport answers the file's path below the site, or "#" and the error.
            GenerateExport.DoExport(asField("hfExportType").value, function (r) {
                asField("ImageProgressbar").style.display = "none";
                var path = r.error ? "#" + r.error.Message : r.value;
                if (!path || path.charAt(0) == "#") {
                    asField("lblError").textContent = path ? path.substring(1) : "";
                    return;
                }
                var link = asField("HyperLinkDown");
                link.href = path;
                link.textContent = path.substring(path.lastIndexOf("/") + 1);
                link.style.display = "";
                asField("TextBoxPath").value = path;
                asField("BtnDownload").style.display = "";
            });
        </script>
    </form>
</body>
</html>
