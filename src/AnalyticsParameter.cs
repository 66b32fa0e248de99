/// <summary>
/// One named analytics event parameter, with its value held as object.
/// </summary>
public struct AnalyticsParameter
{
    public string m_strName;
    public object m_value;

    public AnalyticsParameter(string name, object value)
    {
        m_strName = name;
        m_value = value;
    }
}
