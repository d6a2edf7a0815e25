// Stand-in for the Google Analytics v4 plugin: each hit is recorded in StandIn.Records.Analytics.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public enum DebugMode
    {
        ERROR
    }

    public string bundleVersion;
    public DebugMode logLevel;

    // The plugin keeps its object for the whole session.
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    public void SetUserIDOverride(string userId)
    {
        StandIn.Records.Analytics.Add("SetUserIDOverride " + userId);
    }

    public void LogScreen(string title)
    {
        StandIn.Records.Analytics.Add("LogScreen " + title);
    }

    public void LogEvent(EventHitBuilder builder)
    {
        StandIn.Records.Analytics.Add("LogEvent " + string.Join(" ", builder.Fields));
    }

    public void LogTiming(TimingHitBuilder builder)
    {
        StandIn.Records.Analytics.Add("LogTiming " + string.Join(" ", builder.Fields));
    }

    public void LogTransaction(string transactionId, string affiliation, double revenue, double tax, double shipping, string currencyCode)
    {
        // Tax and shipping are ignored here and never reach the record, while the plugin sends
        // them with the transaction hit.
        StandIn.Records.Analytics.Add("LogTransaction " + transactionId + " " + affiliation + " " + revenue + " " + currencyCode);
    }
}

// The hit's fields in the order they were set, as "name=value".
public class HitBuilder<T> where T : HitBuilder<T>
{
    public List<string> Fields = new List<string>();

    protected T Set(string name, object value)
    {
        Fields.Add(name + "=" + value);
        return (T)this;
    }

    public T SetCustomDimension(int index, string value)
    {
        return Set("dimension" + index, value);
    }

    public T SetCustomMetric(int index, string value)
    {
        return Set("metric" + index, value);
    }
}

public class EventHitBuilder : HitBuilder<EventHitBuilder>
{
    public EventHitBuilder SetEventCategory(string value)
    {
        return Set("category", value);
    }

    public EventHitBuilder SetEventAction(string value)
    {
        return Set("action", value);
    }

    public EventHitBuilder SetEventLabel(string value)
    {
        return Set("label", value);
    }

    public EventHitBuilder SetEventValue(long value)
    {
        return Set("value", value);
    }
}

public class TimingHitBuilder : HitBuilder<TimingHitBuilder>
{
    public TimingHitBuilder SetTimingCategory(string value)
    {
        return Set("category", value);
    }

    public TimingHitBuilder SetTimingInterval(long value)
    {
        return Set("interval", value);
    }

    public TimingHitBuilder SetTimingLabel(string value)
    {
        return Set("label", value);
    }
}
