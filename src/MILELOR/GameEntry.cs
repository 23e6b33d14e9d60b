/*
 * Gives the rest of the program static access to framework components. Start looks up each
 * built-in component, then each custom one, and stores them in static properties. The properties
 * stay unset until that Start has run. The custom step depends on the built-in one, because
 * BuiltinData.Init reads GameEntry.Setting through its store path when it writes the registry.
 */
using GameFramework;
using UnityEngine;
using UnityGameFramework.Runtime;
using Log = UnityGameFramework.Runtime.Log;

namespace MILELOR
{
    /// <summary>
    /// Every Start call reassigns the shared static properties listed below.
    /// </summary>
    public class GameEntry : MonoBehaviour
    {
        /// <summary>
        /// 游戏框架所有组件。
        /// </summary>
        public static BaseComponent Base { get; private set; }

        public static ConfigComponent Config { get; private set; }

        public static DataNodeComponent DataNode { get; private set; }

        public static DataTableComponent DataTable { get; private set; }

        public static DebuggerComponent Debugger { get; private set; }

        public static DownloadComponent Download { get; private set; }

        public static EntityComponent Entity { get; private set; }

        public static EventComponent Event { get; private set; }

        public static FileSystemComponent FileSystem { get; private set; }

        public static FsmComponent Fsm { get; private set; }

        public static LocalizationComponent Localization { get; private set; }

        public static NetworkComponent Network { get; private set; }

        public static ObjectPoolComponent ObjectPool { get; private set; }

        public static ProcedureComponent Procedure { get; private set; }

        public static ResourceComponent Resource { get; private set; }

        public static SceneComponent Scene { get; private set; }

        public static SettingComponent Setting { get; private set; }

        public static SoundComponent Sound { get; private set; }

        public static UIComponent UI { get; private set; }

        public static WebRequestComponent WebRequest { get; private set; }

        private static void InitBuiltinComponents()
        {
            // Lookups go through the framework's own GameEntry, a different class from this one
            // despite the shared name.
            Base = UnityGameFramework.Runtime.GameEntry.GetComponent<BaseComponent>();
            Config = UnityGameFramework.Runtime.GameEntry.GetComponent<ConfigComponent>();
            DataNode = UnityGameFramework.Runtime.GameEntry.GetComponent<DataNodeComponent>();
            DataTable = UnityGameFramework.Runtime.GameEntry.GetComponent<DataTableComponent>();
            Debugger = UnityGameFramework.Runtime.GameEntry.GetComponent<DebuggerComponent>();
            Download = UnityGameFramework.Runtime.GameEntry.GetComponent<DownloadComponent>();
            Entity = UnityGameFramework.Runtime.GameEntry.GetComponent<EntityComponent>();
            Event = UnityGameFramework.Runtime.GameEntry.GetComponent<EventComponent>();
            FileSystem = UnityGameFramework.Runtime.GameEntry.GetComponent<FileSystemComponent>();
            Fsm = UnityGameFramework.Runtime.GameEntry.GetComponent<FsmComponent>();
            Localization = UnityGameFramework.Runtime.GameEntry.GetComponent<LocalizationComponent>();
            Network = UnityGameFramework.Runtime.GameEntry.GetComponent<NetworkComponent>();
            ObjectPool = UnityGameFramework.Runtime.GameEntry.GetComponent<ObjectPoolComponent>();
            Procedure = UnityGameFramework.Runtime.GameEntry.GetComponent<ProcedureComponent>();
            Resource = UnityGameFramework.Runtime.GameEntry.GetComponent<ResourceComponent>();
            Scene = UnityGameFramework.Runtime.GameEntry.GetComponent<SceneComponent>();
            Setting = UnityGameFramework.Runtime.GameEntry.GetComponent<SettingComponent>();
            Sound = UnityGameFramework.Runtime.GameEntry.GetComponent<SoundComponent>();
            UI = UnityGameFramework.Runtime.GameEntry.GetComponent<UIComponent>();
            WebRequest = UnityGameFramework.Runtime.GameEntry.GetComponent<WebRequestComponent>();
        }

        /*///////////////////////////////////////////////////////////////////////////*/

        /// <summary>
        /// 自定义
        /// </summary>
        public static BuiltinDataComponent BuiltinData { get; private set; }
        public static DataComponent Data { get; private set; }
        public static WindowsFormComponent WindowsForm { get; private set; }
        public static TDAnalyticsSDKComponent TDAnalyticsSDK { get; private set; }

        /// <summary>
        /// Three of the four custom components get an Init call right after lookup. Data is only
        /// looked up, because DataComponent loads its tables in its own Start.
        /// </summary>
        private static void InitCustomComponents()
        {
            TDAnalyticsSDK = UnityGameFramework.Runtime.GameEntry.GetComponent<TDAnalyticsSDKComponent>();
            TDAnalyticsSDK.Init();
            
            BuiltinData = UnityGameFramework.Runtime.GameEntry.GetComponent<BuiltinDataComponent>();
            // Needs Setting, which InitBuiltinComponents has already assigned. A registry failure
            // inside is rethrown, so WindowsForm would not be looked up or initialized.
            BuiltinData.Init();

            Data = UnityGameFramework.Runtime.GameEntry.GetComponent<DataComponent>();

            WindowsForm = UnityGameFramework.Runtime.GameEntry.GetComponent<WindowsFormComponent>();
            WindowsForm.Init();
        }

        /*///////////////////////////////////////////////////////////////////////////*/

        private void Start()
        {
            // Caps rendering at 30 frames per second before any component is touched.
            Application.targetFrameRate = 30;
            InitBuiltinComponents();
            InitCustomComponents();
        }
    }

}
