// Unity namespaces that the game's files name in a using directive but take nothing from.
namespace UnityEngine.UI { internal static class Unused { } }
namespace UnityEngine.EventSystems { internal static class Unused { } }
namespace UnityEngine.Events { internal static class Unused { } }
namespace UnityEngine.Assertions { internal static class Unused { } }
