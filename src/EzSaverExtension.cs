/*
 * Saves and loads objects by key in two stores at once: the older master file kept by FileHelper,
 * and the newer one kept by FileHelperNew. Writes update both. The older one is written as JSON by
 * a queued job, with an optional immediate update of its in-memory copy, and the newer one gets
 * the text returned by FileSerializer. Reads deserialize from both stores, but only the older
 * store's value is returned. Every failed read falls back to a default value: new T() when
 * default(T) is null, otherwise default(T).
 */
using System.IO;
using UnityEngine;
using System.Security.Cryptography;

public static class EzSaverExtension
{
    /// <summary>
    /// Carries the key and the object to the queued write, because the queue hands its job a single
    /// argument.
    /// </summary>
    private class WriteToFileData
    {
        public string fileName;
        public object obj;
        public WriteToFileData(string FileName, object Obj)
        {
            fileName = FileName;
            obj = Obj;
        }
    }

    static QueueWorkItem queue = new QueueWorkItem();

    public static void WriteToFile<T>(this IEzSaver myInterface, T obj, string fileName, bool syncSaveing = false)
    {
        if (syncSaveing)
        {
            // With syncSaveing the in-memory dictionary is updated at once (onlyRam is true), so a
            // read straight after sees the value; the disk write still comes only from the queued
            // job below.
            FileHelper.WriteToMasterFile(FileHelper.ConvertToJson<T>(obj), fileName, true);
        }

        // The method group is closed over T here, so the queued job serializes with the caller's
        // type.
        queue.QueueWork(WriteQueuedToMasterFile<T>, new WriteToFileData(fileName, obj));

        FileSerializer.Serialize(obj, (serializedResult) =>
        {
            FileHelperNew.SetString(fileName, (string)serializedResult);
        });
    }

    /// <summary>
    /// Runs as the queued job; its argument is the WorkItemArg whose Arg is the WriteToFileData
    /// built in WriteToFile.
    /// </summary>
    private static void WriteQueuedToMasterFile<T>(object workItem)
    {
        WorkItemArg arg = (WorkItemArg)workItem;
        WriteToFileData fileData = (WriteToFileData)arg.Arg;
        try
        {
            FileHelper.WriteToMasterFile(FileHelper.ConvertToJson<T>(fileData.obj), fileData.fileName);
        }
        catch (DirectoryNotFoundException)
        {
            // A missing data folder is created and the write is tried once more.
            Directory.CreateDirectory(FileHelper.DataPath);
            FileHelper.WriteToMasterFile(FileHelper.ConvertToJson<T>(fileData.obj), fileData.fileName);
        }
        catch (System.Exception ex)
        {
            // Any other failure is logged and dropped, so the caller never sees it.
            LogToServer.Log("Save-Load salam", ex.Message + " \n " + ex.StackTrace);
        }
    }

    /// <summary>
    /// Reads the new store into newResult, but the value returned always comes from the old master
    /// file, so newResult only matters for its side effects and logging.
    /// </summary>
    public static T ReadFromFile<T>(this IEzSaver myInterface, string fileName) where T : new()
    {
        // Reference types start as an empty new T(), value types as their default; for example
        // List<int> gives an empty list and int gives 0.
        T newResult = default(T) == null ? new T() : default(T);

        try
        {
            // No existence check is made before GetString; a KeyNotFoundException, or any other
            // exception, drops to the fallback below.
            newResult = FileSerializer.Deserialize<T>(FileHelperNew.GetString(fileName));
        }
        catch (System.Collections.Generic.KeyNotFoundException)
        {
            newResult = default(T) == null ? new T() : default(T);
        }
        catch (System.Exception ex) 
        {
            Debug.LogError("Should not happend: " + ex.Message);
            newResult = default(T) == null ? new T() : default(T);
        }

        T oldResult;
        try
        {
            // ReadFromMasterFile throws FileNotFoundException for a key that was never saved, so a
            // first load lands in the next branch and gets a default value.
            oldResult = (T)FileHelper.ConvertFromJson<T>(FileHelper.ReadFromMasterFile(fileName));
        }
        catch (FileNotFoundException)
        {
            oldResult = default(T) == null ? new T() : default(T);
        }
        catch (System.IO.IsolatedStorage.IsolatedStorageException)
        {
            oldResult = default(T) == null ? new T() : default(T);
        }
        catch (DirectoryNotFoundException)
        {
            // The folder is created now so that later writes to DataPath can succeed.
            Directory.CreateDirectory(FileHelper.DataPath);

            oldResult = default(T) == null ? new T() : default(T);
        }
        catch (CryptographicException ex)
        {
            Debug.LogError(ex.Message);
            // When decryption fails, the master file in DataPath is deleted and the failure is
            // logged.
            FileHelper.DeleteMasterFile();
            LogToServer.Log("Save-Load", "Cryptography Exception: " + ex.Message + " \n " + ex.StackTrace);
            oldResult = default(T) == null ? new T() : default(T);
        }
        catch (System.Exception ex)
        {
            // A full disk is detected only by the exception's message text; on Android the user
            // also gets a localized toast.
            if (ex.Message.Contains("Disk full"))
            {
                LogToServer.Log("Save-Load", ex.Message + " \n " + ex.StackTrace);
                if (Application.platform == RuntimePlatform.Android)
                {
                    AndroidHelper.Instance.Toast(Localization.Get("DISK_FULL"));
                }
            }
            Debug.LogError(ex.Message);
            oldResult = default(T) == null ? new T() : default(T);
        }

        return oldResult;
    }
}
