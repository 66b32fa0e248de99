/// <summary>
/// An analytics backend, or MainAnalyticsService over several.
/// </summary>
public interface IAnalyticsService
{
	void ReportEvent(string name);
	void ReportEvent(string name, string parameterName, object value);
	void ReportEvent(string name, AnalyticsParameter[] parameters);
	void SetUserProperty(string name, string value);
	void ReportLevelStarted(int nLvl);
	void ReportLevelEnded(int nLvl);
}
