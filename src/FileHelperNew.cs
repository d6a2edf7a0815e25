/*
 * Keeps the newer save store, a separate encrypted file, Data2.data, in persistentDataPath,
 * holding UTF-8 JSON of a string dictionary. SetString updates the in-memory dictionary and queues
 * a write of a full copy, while GetString reads only memory. The first use loads the file lazily
 * under MasterFileLock, and any load failure starts an empty store instead of throwing.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;

public class FileHelperNew
{

    static readonly string MasterFileName = "Data2.data";
    private static SafeDictionary<string, string> SubFiles;
    static QueueWorkItem queue = new QueueWorkItem();
    static object MasterFileLock = new object();
    static string m_DataPath;

    public static string DataPath
    {
        get
        {
            if (string.IsNullOrEmpty(FileHelperNew.m_DataPath))
            {
                FileHelperNew.m_DataPath = Application.persistentDataPath;
            }
            return FileHelperNew.m_DataPath;
        }
    }
    /// <summary>
    /// A FileNotFoundException is swallowed here; other exceptions, such as
    /// DirectoryNotFoundException, go up to WriteToMasterFile's handlers.
    /// </summary>
    public static void WriteToFile(byte[] bytes, string fileName)
    {
        try
        {
            string filePath = Path.Combine(DataPath, fileName);
            File.WriteAllBytes(filePath, bytes);
        }
        catch (FileNotFoundException)
        {
        }
    }
    public static byte[] ReadFromFile(string fileName)
    {
        string filePath = Path.Combine(DataPath, fileName);
        return File.ReadAllBytes(filePath);
    }

    public static void SetString(string key, string data, Action<object> OnComplete = null)
    {
        InitalizeMasterFileIfNeeded();
        SubFiles[key] = data;

        // The entries are copied into a fresh dictionary, so the queued write saves the state as
        // of this call, not later edits.
        Dictionary<string, string> toSave = new Dictionary<string, string>();
        SubFiles.DoProccess((entries)=>
        {
            foreach (var pair in entries)
            {
                toSave[pair.Key] = pair.Value;
            }
        });
        // OnComplete goes to the queue with the job and may be null.
        queue.QueueWork(WriteToMasterFile, toSave, OnComplete);
    }

    public static string GetString(string key)
    {
        InitalizeMasterFileIfNeeded();            
        // No existence check here; EzSaverExtension.ReadFromFile catches KeyNotFoundException and
        // any other exception this raises.
        return SubFiles[key];
    }

    /// <summary>
    /// Runs on the queue; Result is true once the write succeeded, false when it failed and was
    /// only logged.
    /// </summary>
    public static void WriteToMasterFile(object data)
    {
        // Arg is the copy made in SetString, and Result reports the outcome back through the
        // queue.
        WorkItemArg arg = (WorkItemArg)data;
        InitalizeMasterFileIfNeeded();
        // The text is serialized before the lock is taken, so the lock covers only encryption and
        // the file write.
        string toBeSaved = JsonConvert.SerializeObject((Dictionary<string, string>)arg.Arg);
        lock (MasterFileLock)
        {
            try
            {
                WriteToFile(SecurityHelper.Encrypt(System.Text.Encoding.UTF8.GetBytes(toBeSaved), GameManager.Instance.UserName + 2911.ToString()), MasterFileName);
            }
            catch (DirectoryNotFoundException ex)
            {
                // A missing data folder is created and the write is tried once more.
                Directory.CreateDirectory(DataPath);
                WriteToFile(SecurityHelper.Encrypt(System.Text.Encoding.UTF8.GetBytes(toBeSaved), GameManager.Instance.UserName + 2911.ToString()), MasterFileName);
            }
            catch (System.Exception ex)
            {
                Debug.LogError("new save:" + ex.Message);
                arg.Result = false;
                return;
            }
        }
        arg.Result = true;
    }

    /// <summary>
    /// Uses the same double-checked lock as FileHelper. Here a decrypt or parse failure logs and
    /// starts an empty store, so the next SetString overwrites the unreadable file with the
    /// in-memory entries.
    /// </summary>
    private static void InitalizeMasterFileIfNeeded()
    {
        if (SubFiles == null)
        {
            lock (MasterFileLock)
            {
                if (SubFiles != null) return;
                try
                {
                if (FileExists(MasterFileName))
                {
                    byte[] buffer = SecurityHelper.Decrypt(ReadFromFile(MasterFileName), GameManager.Instance.UserName + 2911.ToString());
                    string json = System.Text.Encoding.UTF8.GetString(buffer);
                        Debug.LogWarning("new save: file loaded successfully: ");
                    if (buffer.Length > 0)
                        SubFiles = new SafeDictionary<string, string>(JsonConvert.DeserializeObject<Dictionary<string, string>>(json));

                    else
                        SubFiles = new SafeDictionary<string, string>();
                }
                else
                {
                    SubFiles = new SafeDictionary<string, string>();
                }
                }catch(System.Exception ex)
                {
                    Debug.LogError("new save: " + ex.Message);
                    SubFiles = new SafeDictionary<string, string>();
                }
            }
        }
    }

    public static bool FileExists(string fileName)
    {
        return File.Exists(Path.Combine(DataPath, fileName));
    }

    public static void DeleteMasterFile()
    {
        lock (MasterFileLock)
        {
            File.Delete(Path.Combine(DataPath, MasterFileName));
            // Unlike FileHelper.DeleteMasterFile, this also empties the in-memory store, so later
            // reads start fresh.
            SubFiles = new SafeDictionary<string, string>();
        }
    }
}
