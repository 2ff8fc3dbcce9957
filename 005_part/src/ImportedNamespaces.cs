// Namespaces that pages of this part import (using MKDB; using LPWAS.BusinessLogic;) but take nothing from.
namespace MKDB
{
}

namespace LPWAS.BusinessLogic
{
}
