// Stand-in for the framework's setting component: named values kept as text and saved to a JSON file under persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using GameFramework;
using Newtonsoft.Json;
using UnityEngine;

namespace UnityGameFramework.Runtime
{
    /// <summary>
    /// Values change in memory; only Save writes them. The file is read back in Awake, so the host
    /// sets Application.persistentDataPath before it adds this component.
    /// </summary>
    public sealed class SettingComponent : GameFrameworkComponent
    {
        private const string SettingFileName = "GameFrameworkSetting.json";

        private SortedDictionary<string, string> m_Settings = new SortedDictionary<string, string>();

        private string FilePath
        {
            get
            {
                return Utility.Path.GetRegularPath(Path.Combine(Application.persistentDataPath, SettingFileName));
            }
        }

        protected override void Awake()
        {
            base.Awake();
            if (!File.Exists(FilePath))
            {
                return;
            }

            try
            {
                m_Settings = JsonConvert.DeserializeObject<SortedDictionary<string, string>>(File.ReadAllText(FilePath)) ?? new SortedDictionary<string, string>();
            }
            catch (Exception exception)
            {
                Log.Error("Load settings '{0}' failure with exception '{1}'.", FilePath, exception.Message);
            }
        }

        public int GetInt(string settingName)
        {
            return GetInt(settingName, 0);
        }

        /// <summary>
        /// The default also covers a value that is not a number.
        /// </summary>
        public int GetInt(string settingName, int defaultValue)
        {
            if (m_Settings.TryGetValue(settingName, out string value) && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int result))
            {
                return result;
            }

            return defaultValue;
        }

        public void SetInt(string settingName, int value)
        {
            m_Settings[settingName] = value.ToString(CultureInfo.InvariantCulture);
        }

        public string GetString(string settingName)
        {
            return GetString(settingName, null);
        }

        public string GetString(string settingName, string defaultValue)
        {
            return m_Settings.TryGetValue(settingName, out string value) ? value : defaultValue;
        }

        public void SetString(string settingName, string value)
        {
            m_Settings[settingName] = value;
        }

        /// <summary>
        /// A failure is logged; the values stay in memory.
        /// </summary>
        public void Save()
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(m_Settings, Formatting.Indented));
            }
            catch (Exception exception)
            {
                Log.Error("Save settings '{0}' failure with exception '{1}'.", FilePath, exception.Message);
            }
        }
    }
}
