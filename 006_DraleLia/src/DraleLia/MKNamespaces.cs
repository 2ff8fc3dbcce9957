// Namespaces the DraleLia files import (using MKDataAccess; using MKAdminLib;) and take nothing from.
namespace MKDataAccess
{
}

namespace MKAdminLib
{
}
