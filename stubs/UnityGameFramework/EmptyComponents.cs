// Stand-in for the framework components that the launcher only looks up: empty, registered like any other component.
namespace UnityGameFramework.Runtime
{
    /// <summary>
    /// Each class here is empty, while the framework's components of these names carry their own
    /// members.
    /// </summary>
    public sealed class BaseComponent : GameFrameworkComponent
    {
    }

    public sealed class ConfigComponent : GameFrameworkComponent
    {
    }

    public sealed class DataNodeComponent : GameFrameworkComponent
    {
    }

    public sealed class DataTableComponent : GameFrameworkComponent
    {
    }

    public sealed class DebuggerComponent : GameFrameworkComponent
    {
    }

    public sealed class EntityComponent : GameFrameworkComponent
    {
    }

    public sealed class FileSystemComponent : GameFrameworkComponent
    {
    }

    public sealed class FsmComponent : GameFrameworkComponent
    {
    }

    public sealed class LocalizationComponent : GameFrameworkComponent
    {
    }

    public sealed class NetworkComponent : GameFrameworkComponent
    {
    }

    public sealed class ObjectPoolComponent : GameFrameworkComponent
    {
    }

    public sealed class ResourceComponent : GameFrameworkComponent
    {
    }

    public sealed class SceneComponent : GameFrameworkComponent
    {
    }

    public sealed class SoundComponent : GameFrameworkComponent
    {
    }
}
