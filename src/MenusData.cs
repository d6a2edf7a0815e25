using UnityEngine;

/// <summary>
/// Menu flags saved in Menu.data and read lazily on first use.
/// </summary>
class MenusData : IEzSaver {

    public bool HasRated;
    /// <summary>
    /// Incrementing this error number to make sure data is removed in difference versions
    /// </summary>
    public int errorCount;

    /// <summary>
    /// Check this to know if the game is played for the first time
    /// </summary>
    public bool FirstRun;

    static MenusData m_Instance;
	
    public MenusData()
    {
    }

    public static MenusData Instance {
		get {
			if (m_Instance == null) {
				// Loads the file the first time it is needed; later calls reuse the same object.
				m_Instance = EzSaverExtension.ReadFromFile <MenusData>(null, "Menu.data");
			}

			return m_Instance;
		}

        private set {
            m_Instance = value;
        }
	}

	/// <summary>
	/// Simply Save it to file
	/// </summary>
	public void SaveDataToFile () {
        // Writes the current fields over Menu.data.
        EzSaverExtension.WriteToFile(this, this, "Menu.data", false);
    }
}
