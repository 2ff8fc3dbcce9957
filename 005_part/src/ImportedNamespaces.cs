// Namespaces that files of this part import (using MKDB; using LPWAS.BusinessLogic; using LPCRYPTLib;) but take nothing from.
namespace MKDB
{
}

namespace LPWAS.BusinessLogic
{
}

namespace LPCRYPTLib
{
}
