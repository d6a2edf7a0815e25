/*
 * Keeps the older save store. Every keyed entry lives in one in-memory dictionary, SubFiles. It is
 * loaded lazily from an encrypted UTF-16 JSON master file, taken from DataPath or else from the
 * Android internal folder, and each write that is not RAM-only saves it back whole. For a server
 * sync, a worker thread turns the entries into a JSON payload, leaving out a fixed list of keys. A
 * coroutine waits for the isDataReady flag and then posts the payload. If the reply has a
 * non-empty "file", it replaces the whole store, which is then saved, and the app restarts.
 * MasterFileLock serializes the lazy load, file writes and deletes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

public class FileHelper
{
    /// <summary>
    /// Stays null until InitalizeMasterFileIfNeeded runs; every read and write path calls that
    /// first.
    /// </summary>
    private static SafeDictionary<string, string> SubFiles;

    /// <summary>
    /// Blocks a second sync while one is running; afterSync and each failure path clear it.
    /// </summary>
    static bool isSynking = false;
    static object MasterFileLock = new object();
    /// <summary>
    /// Set by the sync thread only after dataToServer holds the payload; the coroutine polls it
    /// each frame.
    /// </summary>
    static bool isDataReady = false;
    static string dataToServer;
    static readonly string MasterFileName = "Data.data";
    /// <summary>
    /// Stored when a sync starts and invoked by afterSync.
    /// </summary>
    static OnHttpWebRequestComplete SynkDoneCallBack;
    static string m_DataPath;
    static string m_DataPathInternal;

    /// <summary>
    /// Reads the raw JSON token as text, parses it as an int and relies on an implicit conversion
    /// to safeInt; for example the token 42 becomes a safeInt holding 42.
    /// </summary>
    public class safeIntConverter : Newtonsoft.Json.Converters.CustomCreationConverter<safeInt>
    {
        public override safeInt Create(Type objectType)
        {
            return default(safeInt);
        }
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            safeInt result = int.Parse(reader.Value.ToString());
            return result;
        }
    }

    public class safeFloatConverter : Newtonsoft.Json.Converters.CustomCreationConverter<safeFloat>
    {
        public override safeFloat Create(Type objectType)
        {
            return default(safeFloat);
        }
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            safeFloat result = float.Parse(reader.Value.ToString());
            return result;
        }
    }

    /// <summary>
    /// Builds the shared JSON settings once, before any member of the class is used; ConvertToJson
    /// and ConvertFromJson both depend on them.
    /// </summary>
    static FileHelper()
    {
        Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings();
        settings.Converters.Add(new safeIntConverter());
        settings.Converters.Add(new safeFloatConverter());
        settings.DateFormatHandling = Newtonsoft.Json.DateFormatHandling.IsoDateFormat;
        setting = settings;
    }

    public static void SynkFileWithServer(OnHttpWebRequestComplete cb)
    {
        // A call made while a sync is running is ignored, and its callback is never invoked.
        if (!isSynking)
        {
            SynkDoneCallBack = cb;
            isSynking = true;
            isDataReady = false;

            // The waiting side starts first so it is already polling when the thread sets the
            // flag.
            HttpWebRequestSender.Instance.StartCoroutine(WaiteForDataToSendToServer());

            Thread thread = new Thread(() =>
            {
                // The master file is loaded before SubFiles is read; a load that throws ends the
                // sync, so a later one can run.
                try
                {
                    InitalizeMasterFileIfNeeded();
                    SubFiles.DoProccess(SynkFileWithServerAsynk<string, string>);
                }
                catch (System.Exception ex)
                {
                    isSynking = false;
                    Debug.LogError(ex.Message);
                }
            });
            thread.Start();
        }
    }

    private static IEnumerator WaiteForDataToSendToServer()
    {
        // Checks once per frame; if a failure path clears isSynking, the coroutine stops without
        // sending.
        while (!isDataReady)
        {
            yield return null;
            if (!isSynking)
                yield break;
        }

        isDataReady = true;
        if (!string.IsNullOrEmpty(dataToServer))
        {
            // The JSON payload is sent as the file form field, and afterSync handles the reply.
            HttpWebRequestSender.Instance.SendPostRequest("Highwayracerusers/updateData", "file=" + dataToServer
                , afterSync, true, true, 5000);
            // The payload is cleared so a later sync cannot resend it.
            dataToServer = string.Empty;
        }
        else
        {
            Debug.LogError("client file is not ready to send :(");
        }
    }

    /// <summary>
    /// Builds the upload from the entries SubFiles hands over, minus the listed keys; for example
    /// entries A.data and serverKey.data upload only A.data.
    /// </summary>
    private static void SynkFileWithServerAsynk<T, U>(Dictionary<string, string> entries)
    {
        Dictionary<string, string> toUpload = new Dictionary<string, string>();

        InitalizeMasterFileIfNeeded();
        try
        {
            foreach (KeyValuePair<string, string> kv in entries)
            {
                if (kv.Key != "serverKey.data" && kv.Key != "PaymentBackUps" && kv.Key != "PriceList.data" && 
                    kv.Key != "News.data" && kv.Key != "NewNews.data" && kv.Key != "Achivements.data")
                    toUpload[kv.Key] = kv.Value;
            }

            if (toUpload.Count > 0)
            {
                dataToServer = Newtonsoft.Json.JsonConvert.SerializeObject(toUpload);
                isDataReady = true;
            }
            else
            {
                // With nothing to upload, the flag is cleared so the coroutine exits; the sync
                // callback is not called on this path.
                isSynking = false;
                Debug.LogError("You Are trying to send empety file to server (Highwayracerusers/updateData)");
            }
        }
        catch (System.Exception ex)
        {
            isSynking = false;
            Debug.LogError(ex.Message);
        }
    }

    /// <summary>
    /// Handles the server's reply. Only an OK status that carries a non-empty "file" replaces the
    /// store. A reply that fails to parse is logged together with the raw response. isSynking is
    /// cleared and the callback is called on every status.
    /// </summary>
    public static void afterSync(HttpPostResponseData response)
    {
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            try
            {
                Dictionary<string, string> reply = JsonConvert.DeserializeObject<Dictionary<string, string>>(response.Response);
                if (reply != null && reply.ContainsKey("file"))
                {
                    if (reply["file"].Length > 0)
                    {
                        ReWriteMasterFile(reply["file"]);
                    }
                }
            }
            catch (System.Exception ex)
            {
                LogToServer.Log("FileSynking", ex.Message + " \n " + ex.StackTrace + " \n Data: " + response.Response);
            }
        }
        isSynking = false;
        SynkDoneCallBack(response);

    }


    /// <summary>
    /// The outer check skips the lock once the store is loaded, and the inner check stops a thread
    /// that waited on the lock from loading it again. An empty file gives an empty store. Decrypt
    /// or parse errors are not caught here, so they reach the caller.
    /// </summary>
    private static void InitalizeMasterFileIfNeeded()
    {
        if (SubFiles == null)
        {
            lock (MasterFileLock)
            {
                if (SubFiles != null) return;
                if (FileExists(MasterFileName))
                {
                    byte[] buffer = ReadFromFile(MasterFileName);
                    if (buffer.Length > 0)
                        SubFiles = new SafeDictionary<string, string>((Dictionary<string, string>)FileHelper.ConvertFromJson<Dictionary<string, string>>(Encoding.Unicode.GetString(SecurityHelper.Decrypt(buffer, GameManager.Instance.UserName + 2911.ToString()))));
                    else
                        SubFiles = new SafeDictionary<string, string>();
                }
                else if (FileExistsInInternal(MasterFileName))
                {
                    byte[] buffer = ReadFromInternalFile(MasterFileName);
                    if (buffer.Length > 0)
                        SubFiles = new SafeDictionary<string, string>((Dictionary<string, string>)FileHelper.ConvertFromJson<Dictionary<string, string>>(Encoding.Unicode.GetString(SecurityHelper.Decrypt(buffer, GameManager.Instance.UserName + 2911.ToString()))));
                    else
                        SubFiles = new SafeDictionary<string, string>();
                }
                else
                {
                    SubFiles = new SafeDictionary<string, string>();
                }
            }
        }
    }

    /// <summary>
    /// Resolved on first use and cached.
    /// </summary>
    public static string DataPath
    {
        get
        {
            if (string.IsNullOrEmpty(FileHelper.m_DataPath))
            {
                FileHelper.m_DataPath = Application.persistentDataPath;
            }
            return FileHelper.m_DataPath;
        }
    }
    public static string InternalDataPath
    {
        get
        {
            if (string.IsNullOrEmpty(FileHelper.m_DataPathInternal))
            {
                // The internal folder comes from the Android helper and is cached after the first
                // call.
                FileHelper.m_DataPathInternal = AndroidHelper.Instance.GetInternalDir();
            }
            return FileHelper.m_DataPathInternal;
        }
    }


    public static bool FileExists(string fileName)
    {
        return File.Exists(Path.Combine(DataPath, fileName));
    }
    public static bool FileExistsInInternal(string fileName)
    {
        return File.Exists(Path.Combine(InternalDataPath, fileName));
    }

    public static JsonSerializerSettings setting;
    public static string ConvertToJson<T>(object obj)
    {
        return Newtonsoft.Json.JsonConvert.SerializeObject(obj, setting);
    }

    /// <summary>
    /// Empty input is logged with the stack trace but is still deserialized. A deserialization
    /// failure is logged with the settings and a base64 copy of the data, then thrown again. The
    /// type is returned as object, so callers cast it.
    /// </summary>
    public static object ConvertFromJson<T>(string data)
    {
        try
        {
            if (string.IsNullOrEmpty(data))
            {
                LogToServer.Log("Save-Load", "ConvertFromJson function has empty argument. type is:" + typeof(T).FullName + "\nStackTrace:\n" + Environment.StackTrace);
            }
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(data, setting);
        }
        catch (Exception ex)
        {
            LogToServer.Log("Save-Load", ex.Message + "\n" + ex.StackTrace + "\nSettingObject:\n" + ConvertToJson<JsonSerializerSettings>(setting) + "\nbase64 of data:\n" + Convert.ToBase64String(System.Text.Encoding.Unicode.GetBytes(data)));
            throw ex;
        }
    }

    public static void WriteToFile(byte[] bytes, string fileName)
    {
        string filePath = Path.Combine(DataPath, fileName);
        File.WriteAllBytes(filePath, bytes);
    }

    public static byte[] ReadFromFile(string fileName)
    {
        string filePath = Path.Combine(DataPath, fileName);
        return File.ReadAllBytes(filePath);
    }
    public static byte[] ReadFromInternalFile(string fileName)
    {
        string filePath = Path.Combine(InternalDataPath, fileName);
        return File.ReadAllBytes(filePath);
    }

    /// <summary>
    /// Replaces every entry with the server's copy. The null key makes WriteToMasterFile only flush
    /// the file. The app then restarts.
    /// </summary>
    public static void ReWriteMasterFile(string data)
    {
        SubFiles.AsNewDictionary((Dictionary<string, string>)ConvertFromJson<Dictionary<string, string>>(data));
        WriteToMasterFile(null, null);
        ApplicationHelper.RestartApp();
    }

    /// <summary>
    /// A null or empty Key skips the update and only flushes. onlyRam keeps the change in memory.
    /// Otherwise the whole dictionary is serialized, UTF-16 encoded, encrypted and written under
    /// the lock; for example a call with key A.data sets that entry and then rewrites the full
    /// file.
    /// </summary>
    public static void WriteToMasterFile(string data, string Key, bool onlyRam = false)
    {
        InitalizeMasterFileIfNeeded();
        if (!string.IsNullOrEmpty(Key))
            SubFiles[Key] = data;
        if (!onlyRam)
        {
            SubFiles.DoProccess((entries)=>
            {
                byte[] toSave = SecurityHelper.Encrypt(System.Text.Encoding.Unicode.GetBytes(ConvertToJson<Dictionary<string, string>>(entries)), GameManager.Instance.UserName + 2911.ToString());
                lock (MasterFileLock)
                {
                    WriteToFile(toSave, MasterFileName);
                }
            });
        }
    }

    public static string ReadFromMasterFile(string Key)
    {
        InitalizeMasterFileIfNeeded();
        string result;
        // A missing key throws FileNotFoundException, which EzSaverExtension.ReadFromFile treats
        // as a value that has not been saved yet.
        if (SubFiles.TryGetValue(Key, out result))
            return result;
        else
            throw new FileNotFoundException();
    }

    /// <summary>
    /// Only the file on disk is deleted; entries already loaded in SubFiles stay in memory.
    /// </summary>
    public static void DeleteMasterFile()
    {
        lock (MasterFileLock)
        {
            File.Delete(Path.Combine(DataPath, MasterFileName));
        }
    }
}
