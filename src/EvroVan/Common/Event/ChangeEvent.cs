using UnityEngine.Events;

namespace EvroVan.Common.Event
{
    /// <summary>
    ///     变化事件
    /// </summary>
    public class DataChangeEvent : UnityEvent<ChangeData>
    {
    }


    /// <summary>
    ///     变化数据
    /// </summary>
    public class ChangeData
    {
        public ChangeData(int currentValue, int diff)
        {
            CurrentValue = currentValue;
            Diff = diff;
        }


        /// <summary>
        ///     当前值
        /// </summary>
        public int CurrentValue { get; set; }


        /// <summary>
        ///     涨跌值
        /// </summary>
        public int Diff { get; set; }
    }
}
