/// <summary>
/// 多语言表的一行：key、中文、英文
/// </summary>
[System.Serializable]
public class ExcelItem
{
    /// <summary>
    /// Serializable, so Unity's serializer can store and fill these public fields.
    /// </summary>
    public string m_key;
    public string m_cn;
    public string m_en;
}
