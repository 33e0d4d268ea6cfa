// Stand-in for library and engine namespaces that the project's files import but use nothing from them.
// A namespace with no type in it does not exist for another assembly, so each
// holds one internal, empty marker class, which makes the `using` lines in src resolve and adds nothing
// the project can reach. A stand-in elsewhere may add real types to any of them.

namespace CodeStage.AntiCheat.ActClass
{
    internal static class NamespaceMarker
    {
    }
}

namespace CodeStage.AntiCheat.ActStruct
{
    internal static class NamespaceMarker
    {
    }
}

namespace CodeStage.AntiCheat.Storage
{
    internal static class NamespaceMarker
    {
    }
}

namespace CodeStage.AntiCheat.TimeCore
{
    internal static class NamespaceMarker
    {
    }
}

namespace DarkTonic.MasterAudio
{
    internal static class NamespaceMarker
    {
    }
}

namespace Holoville.HOTween.Core.Easing
{
    internal static class NamespaceMarker
    {
    }
}

namespace SimpleJSON
{
    internal static class NamespaceMarker
    {
    }
}

namespace TNetSdk
{
    internal static class NamespaceMarker
    {
    }
}

namespace UnityEngine.Events
{
    internal static class NamespaceMarker
    {
    }
}

namespace UnityEngine.UI
{
    internal static class NamespaceMarker
    {
    }
}

namespace com.ootii.Cameras
{
    internal static class NamespaceMarker
    {
    }
}

namespace com.ootii.Input
{
    internal static class NamespaceMarker
    {
    }
}
