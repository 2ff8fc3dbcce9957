// Namespaces that LicenseView.aspx.cs imports (using MKValidate2; using SWActivation2;) but takes nothing from.
namespace MKValidate2
{
}

namespace SWActivation2
{
}
