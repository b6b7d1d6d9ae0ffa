namespace Utils
{
    /// <summary>
    /// 离线时间的单位
    /// </summary>
    public enum TimeType
    {
        Hour,
        Minute,
        Second
    }
}
