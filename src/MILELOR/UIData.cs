/*
 * Serializable records for UI forms, read from JSON as a wrapper that holds a Data array.
 */
using System;

namespace MILELOR
{
    [Serializable]
    public class UIDatas
    {
        public UIData[] Data;
    }

    [Serializable]
    public class UIData : IData
    {
        public int Id;
        public string Desc;
        public string Name;
        public int UIGroupId;
        public int AssetId;
        public bool AllowMultiInstance;
        public bool PauseCoveredUIForm;

        /// <summary>
        /// Exposes Id as IData.ID, the key DataManager files the record under.
        /// </summary>
        public int ID => Id;
    }
}
