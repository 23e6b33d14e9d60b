namespace MILELOR
{
    /// <summary>
    /// 数据项。DataManager keys each item by its ID within the table of its type.
    /// </summary>
    public interface IData
    {
        int ID
        {
            get;
        }
    }
}
