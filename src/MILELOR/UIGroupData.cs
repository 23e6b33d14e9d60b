/*
 * Serializable UI group records and their Data-array wrapper; ID returns Id for DataManager
 * lookups.
 */
using System;

namespace MILELOR
{
    [Serializable]
    public class UIGroupDatas
    {
        public UIGroupData[] Data;
    }

    [Serializable]
    public class UIGroupData : IData
    {
        public int Id;
        public string Desc;
        public string Name;
        public int Depth;

        public int ID => Id;
    }
}
