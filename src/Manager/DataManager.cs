namespace Manager
{
    /// <summary>
    /// 数据管理（ResConfig 与 BuildingConfig 以 using static 引用，暂无成员）
    /// </summary>
    public static class DataManager
    {
    }
}
