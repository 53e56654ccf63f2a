// Stand-in for outside libraries that the scripts name only in `using` lines (DOTween, Doozy UI,
// SimpleScrollSnap, Com.Solnolio.Karma): nothing of them is called, so each is an empty namespace.
namespace DG.Tweening { internal static class Namespace { } }
namespace Doozy.Engine { internal static class Namespace { } }
namespace Doozy.Engine.UI { internal static class Namespace { } }
namespace DanielLochner.Assets.SimpleScrollSnap { internal static class Namespace { } }
namespace Com.Solnolio.Karma { internal static class Namespace { } }
