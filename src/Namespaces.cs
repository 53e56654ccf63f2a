// Namespaces that files name in a using line and nothing else declares; each holds an empty
// class so that the namespace exists.

namespace Warzone.UI
{
    internal class NamespaceMarker { }
}

namespace Warzone.Common
{
    internal class NamespaceMarker { }
}

namespace Warzone.Analytics
{
    internal class NamespaceMarker { }
}

namespace Assets.Scripts.Services.Settings
{
    internal class NamespaceMarker { }
}

namespace Assets._IngameResources.Scripts.data_wrapper
{
    internal class NamespaceMarker { }
}
