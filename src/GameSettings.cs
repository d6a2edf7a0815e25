/*
 * Holds the player's settings in one lazily loaded object that reads and writes them through the
 * IEzSaver file extensions, and passes quality and day-time changes to subscribers through two
 * events.
 */
using System;

/// <summary>
/// The player's settings, saved in "Settings.data" and loaded on first use.
/// </summary>
public class GameSettings : IEzSaver
{
    static GameSettings m_Instance;

    public GameSettingsData data;

    public event OnQualitySettingsChangedDelegate OnQualitySettingsChanged;
    public event Action OnDaySettingChanged;

    public static GameSettings Instance
    {
        get
        {
            // The first access reads the file; later accesses return the same object, so all
            // callers share one data instance.
            if (m_Instance == null)
            {
                m_Instance = new GameSettings();
                m_Instance.data = m_Instance.ReadFromFile<GameSettingsData>("Settings.data");
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// Applies the quality to every listener in the game.
    /// </summary>
    public void SetSettingsToGame()
    {
        // The null check skips the call when nobody has subscribed, which would otherwise throw
        // NullReferenceException.
        if (OnQualitySettingsChanged != null)
        {
            OnQualitySettingsChanged();
        }
    }

    public void DayChanged()
    {
        if (OnDaySettingChanged != null)
        {
            OnDaySettingChanged();
        }
    }

    public void WriteToFile()
    {
        // Writes the whole data object back under the same file name it was read from.
        this.WriteToFile<GameSettingsData>(data, "Settings.data", false);
    }
}

[Serializable]
public class GameSettingsData
{
    public float SoundLevel = 1;
    public float MusicLevel = 1;
    /// <summary>
    /// Fields not set otherwise keep these initializers; the enum fields start at their zero value.
    /// </summary>
    public AccelerationType accerationType;
    public QualityType qulityType;
    public SteeringType steeringType;
    public DayTimeType dayType;
    public bool VibrationEnabled = true;
}
