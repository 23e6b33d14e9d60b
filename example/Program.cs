// The start: does Unity's part for the launcher. It runs the load-time methods, builds the
// launcher's objects in code (there is no scene file), runs frames until the launcher quits, and
// turns each line typed on standard input into a click or a press on an object of the open forms.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using MILELOR;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityGameFramework.Runtime;

namespace Launcher
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Only the first argument is read, as the VersionInfo file path; any further ones are
            // ignored.
            Start(args.Length > 0 ? args[0] : null);

            ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
            // Console.ReadLine blocks, so reading runs on its own thread and the lines reach the
            // callback through a concurrent queue; Unity objects are touched only by that
            // callback.
            Thread reader = new Thread(() =>
            {
                string line;
                // ReadLine gives null at end of input, which ends this thread while the launcher
                // keeps running.
                while ((line = Console.ReadLine()) != null)
                {
                    // Trimming drops surrounding spaces and a trailing carriage return, which
                    // would otherwise stop an exact name match.
                    lines.Enqueue(line.Trim());
                }
            });
            // A background thread still blocked on input does not keep the process alive once Run
            // returns.
            reader.IsBackground = true;
            reader.Start();

            EngineHost.Run(() =>
            {
                // Every line queued so far is handled in one call, in arrival order, each followed
                // by its reply.
                while (lines.TryDequeue(out string line))
                {
                    Console.WriteLine(Command(line));
                }
            });
        }

        /// <summary>
        /// Builds the launcher's objects, as the scene does in the editor. With a VersionInfo file,
        /// the version check takes that file instead of asking the server.
        /// </summary>
        public static void Start(string versionInfoPath)
        {
            // Methods marked BeforeSceneLoad in GameEntry's assembly run before any object exists,
            // as they would before the first scene loads.
            EngineHost.RunRuntimeInitializeMethods(RuntimeInitializeLoadType.BeforeSceneLoad, typeof(MILELOR.GameEntry).Assembly);

            GameObject framework = new GameObject("Game Framework");
            framework.AddComponent<BaseComponent>();
            framework.AddComponent<ConfigComponent>();
            framework.AddComponent<DataNodeComponent>();
            framework.AddComponent<DataTableComponent>();
            framework.AddComponent<DebuggerComponent>();
            framework.AddComponent<DownloadComponent>();
            framework.AddComponent<EntityComponent>();
            framework.AddComponent<EventComponent>();
            framework.AddComponent<FileSystemComponent>();
            framework.AddComponent<FsmComponent>();
            framework.AddComponent<LocalizationComponent>();
            framework.AddComponent<NetworkComponent>();
            framework.AddComponent<ObjectPoolComponent>();
            // The dictionary gives the component's serialized fields, which the scene would
            // otherwise hold; the list holds full type names, and ProcedureLaunch is the one
            // entered first.
            EngineHost.AddComponent<ProcedureComponent>(framework, new Dictionary<string, object>
            {
                { "m_AvailableProcedureTypeNames", new[] { typeof(ProcedureLaunch), typeof(ProcedureCheckVersion), typeof(ProcedureDownload), typeof(ProcedureDecompress), typeof(ProcedureLoop), typeof(ProcedureError) }.Select(t => t.FullName).ToArray() },
                { "m_EntranceProcedureTypeName", typeof(ProcedureLaunch).FullName },
            });
            framework.AddComponent<ResourceComponent>();
            framework.AddComponent<SceneComponent>();
            framework.AddComponent<SettingComponent>();
            framework.AddComponent<SoundComponent>();
            EngineHost.AddComponent<UIComponent>(framework, new Dictionary<string, object>
            {
                { "m_UIGroupHelperTypeName", typeof(UGuiGroupHelper).FullName },
            });
            framework.AddComponent<WebRequestComponent>();

            GameObject customs = new GameObject("Customs");
            Dictionary<string, object> builtinData = new Dictionary<string, object>();
            // Without a path the dictionary stays empty and the component keeps its defaults; with
            // one, a missing file makes ReadAllText throw and Start fails.
            if (versionInfoPath != null)
            {
                builtinData["EditorDebugData"] = true;
                builtinData["DebugTextAsset"] = new TextAsset(File.ReadAllText(versionInfoPath));
            }
            EngineHost.AddComponent<BuiltinDataComponent>(customs, builtinData);
            // Tables are found under the program's base directory, not the working directory, so
            // the launcher can start from any folder.
            string tables = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets/GameMain/DataTables");
            EngineHost.AddComponent<DataComponent>(customs, new Dictionary<string, object>
            {
                { "UIFormTextAsset", new TextAsset(File.ReadAllText(Path.Combine(tables, "UIForm.json"))) },
                { "UIGroupTextAsset", new TextAsset(File.ReadAllText(Path.Combine(tables, "UIGroup.json"))) },
            });
            customs.AddComponent<WindowsFormComponent>();
            customs.AddComponent<TDAnalyticsSDKComponent>();

            new GameObject("Game Entry").AddComponent<MILELOR.GameEntry>();
        }

        /// <summary>
        /// `screen` prints the open forms; any other line names an object of the open forms: a
        /// button is clicked, a pointer-down handler is pressed.
        /// </summary>
        public static string Command(string line)
        {
            // Only this exact lowercase word is the screen command; anything else, even an empty
            // line, is looked up as an object name.
            if (line == "screen")
            {
                return Screen();
            }

            GameObject target = Find(line);
            if (target == null)
            {
                return "No object named '" + line + "' in the open forms.";
            }

            // An object with a Button is only clicked, even if it also has pointer-down handlers.
            Button button = target.GetComponent<Button>();
            if (button != null)
            {
                button.OnPointerClick(new PointerEventData());
                return "Clicked " + line;
            }

            // Every pointer-down handler on the object itself, not on its children, is called with
            // its own fresh event data; none gives the error reply.
            IPointerDownHandler[] handlers = target.GetComponents<IPointerDownHandler>();
            foreach (IPointerDownHandler handler in handlers)
            {
                handler.OnPointerDown(new PointerEventData());
            }
            return handlers.Length > 0 ? "Pressed " + line : "'" + line + "' is neither a button nor pressable.";
        }

        /// <summary>
        /// The open forms' active texts, sliders and buttons.
        /// </summary>
        public static string Screen()
        {
            StringBuilder screen = new StringBuilder();
            // Inactive objects are skipped here, though Find still reaches them; one object can
            // give several lines, such as a form that also has a text.
            foreach (GameObject go in FormObjects().Where(go => go.activeInHierarchy))
            {
                if (go.GetComponent<UIForm>() != null)
                {
                    screen.AppendLine("== " + go.name);
                }
                if (go.GetComponent<TMP_Text>() is TMP_Text text && text.text.Length > 0)
                {
                    screen.AppendLine("  " + go.name + ": " + text.text);
                }
                if (go.GetComponent<Slider>() is Slider slider)
                {
                    // P0 multiplies by 100 with no decimals, so a value of 0.42 prints as 42 with
                    // the culture's percent sign.
                    screen.AppendLine("  " + go.name + ": " + slider.value.ToString("P0"));
                }
                if (go.GetComponent<Button>() is Button button)
                {
                    screen.AppendLine("  [" + go.name + "]" + (button.interactable ? string.Empty : " (disabled)"));
                }
            }
            // TrimEnd drops the last line break; with no open forms the result is empty and Main
            // prints a blank line.
            return screen.ToString().TrimEnd();
        }

        /// <summary>
        /// The first object of the open forms with that name, or null.
        /// </summary>
        public static GameObject Find(string name)
        {
            // Names are compared exactly and inactive objects count, so of two objects sharing a
            // name only the first in form order is reached.
            return FormObjects().FirstOrDefault(go => go.name == name);
        }

        private static IEnumerable<GameObject> FormObjects()
        {
            // Each form adds its own object and all descendants, inactive ones included, in the
            // order the UI component lists the loaded forms.
            return MILELOR.GameEntry.UI.GetAllLoadedUIForms().SelectMany(form => form.gameObject.GetComponentsInChildren<Transform>(true)).Select(t => t.gameObject);
        }
    }
}
