// Replacement of the maker's client framework: namespaces the client scripts import but take
// nothing from. A using line compiles only if its namespace exists, so each holds one empty,
// internal marker and nothing else.
namespace garvoVo.Logic.BaseController
{
    internal static class NamespaceMarker
    {
    }
}

namespace garvoVo.Logic.BaseModel
{
    internal static class NamespaceMarker
    {
    }
}

namespace garvoVo.Logic.Base.Controller
{
    internal static class NamespaceMarker
    {
    }
}

namespace garvoVo.Logic.Base.Controllers
{
    internal static class NamespaceMarker
    {
    }
}

namespace garvoVo.BaseLogic.Base.garvoVoMessaging
{
    internal static class NamespaceMarker
    {
    }
}

namespace Assets.Scripts.Helpers
{
    internal static class NamespaceMarker
    {
    }
}
