/*
 * Stores records at two levels: the element type maps to a Datas table, and that table maps record
 * ID to record. AddData fills one type's table in a single call. GetData and GetDatas find the
 * table by their type argument and throw GameFrameworkException when that type was never added.
 */
using GameFramework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MILELOR
{
    internal sealed class DataManager
    {
        private Dictionary<Type, Datas> m_dicDataInfos;

        /// <summary>
        /// 数据项集合数量。
        /// </summary>
        public int DataCount
        {
            get
            {
                if (m_dicDataInfos != null)
                {
                    return m_dicDataInfos.Count;
                }

                return 0;
            }
        }

        public DataManager()
        {
            m_dicDataInfos = new Dictionary<Type, Datas>();
        }

        /// <summary>
        /// Dictionary.Add throws on a second array of the same type or on two records that share an
        /// ID. A null element throws when its ID is read. The table is registered only after the
        /// loop, so a failing array leaves nothing registered.
        /// </summary>
        public void AddData(IData[] dataArray, Type dataType)
        {
            if (dataArray == null)
            {
                throw new GameFrameworkException("Can not add null data");
            }

            Datas newData = new Datas();
            foreach (var item in dataArray)
            {
                newData.AddData(item.ID, item);
            }

            m_dicDataInfos.Add(dataType, newData);
        }

        /// <summary>
        /// 根据数据 ID 获取数据项。
        /// </summary>
        /// <param name="index">数据项的 ID。</param>
        /// <returns>要获取的数据项。如果没有找到，则返回空。</returns>
        public T GetData<T>(int index) where T : IData
        {
            Type dataType = typeof(T);
            Datas datas = null;

            if (!m_dicDataInfos.TryGetValue(dataType, out datas))
            {
                throw new GameFrameworkException(Utility.Text.Format("Data Type '{0}' is not exist.", dataType.ToString()));
            }

            // A missing ID gives null from Datas.GetData, and the cast passes that null through
            // for class record types.
            return (T)datas.GetData(index);
        }

        /// <summary>
        /// 获取数据项。
        /// </summary>
        /// <returns>要获取的数据项。</returns>
        public T[] GetDatas<T>() where T : IData
        {
            Type dataType = typeof(T);
            Datas datas = null;

            if (!m_dicDataInfos.TryGetValue(dataType, out datas))
            {
                throw new GameFrameworkException(Utility.Text.Format("Data Type '{0}' is not exist.", dataType.ToString()));
            }

            // The order follows dictionary enumeration, which is not guaranteed to match the order
            // in which records were added.
            IData[] data = datas.GetDatas();

            T[] result = new T[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                result[i] = (T)data[i];
            }
            return result;
        }

        internal class Datas
        {
            private Dictionary<int, IData> m_dicDatas = new Dictionary<int, IData>();

            public void AddData(int id, IData data)
            {
                m_dicDatas.Add(id, data);
            }

            public IData GetData(int index)
            {
                IData data = null;
                if (m_dicDatas.TryGetValue(index, out data))
                {
                    return data;
                }
                return null;
            }

            public IData[] GetDatas()
            {
                return m_dicDatas.Values.ToArray();
            }
        }
    }
}
