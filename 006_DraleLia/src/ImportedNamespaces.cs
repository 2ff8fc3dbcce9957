// Namespaces that files of this part import (using MKDataAccess; using MKAdminLib;) but take nothing from.
namespace MKDataAccess
{
}

namespace MKAdminLib
{
}

namespace LicTypes
{
}

namespace BrimeVik.MultipleSelect
{
}

namespace BrimeVik.Administration.WebBasics
{
}
