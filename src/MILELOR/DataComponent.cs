/*
 * Loads the UI form and UI group tables from two JSON text assets in Start and serves them by
 * record type through a DataManager. GetDatas and GetData work only after Start has registered
 * both types.
 */
using UnityEngine;
using UnityGameFramework.Runtime;

namespace MILELOR
{
    /// <summary>
    /// 数据组件
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Game Framework/Data")]
    public sealed class DataComponent : GameFrameworkComponent
    {
        [SerializeField] private TextAsset UIFormTextAsset = null;
        [SerializeField] private TextAsset UIGroupTextAsset = null;

        DataManager m_DataManager = new DataManager();

        protected override void Awake()
        {
            base.Awake();
        }

        private void Start()
        {
            // Each array is registered under its element type, the key that GetData<UIData> and
            // GetData<UIGroupData> later look up.
            UIDatas uiForms = GameFramework.Utility.Json.ToObject<UIDatas>(UIFormTextAsset.text);
            m_DataManager.AddData(uiForms.Data, typeof(UIData));

            UIGroupDatas uiGroups = GameFramework.Utility.Json.ToObject<UIGroupDatas>(UIGroupTextAsset.text);
            m_DataManager.AddData(uiGroups.Data, typeof(UIGroupData));
        }

        public T[] GetDatas<T>() where T : IData
        {
            return m_DataManager.GetDatas<T>();
        }

        public T GetData<T>(int index) where T : IData
        {
            return m_DataManager.GetData<T>(index);
        }
    }
}
