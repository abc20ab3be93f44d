// Stand-in for outside namespaces that the game's files only import (Zalvazo, LunyTools, SparkLinq,
// DPGameEvent): each holds an empty placeholder type so that the using directives resolve.
namespace Zalvazo { internal static class Placeholder { } }
namespace LunyTools { internal static class Placeholder { } }
namespace SparkLinq { internal static class Placeholder { } }
namespace DPGameEvent { internal static class Placeholder { } }
