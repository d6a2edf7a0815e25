/*
 * Converts objects to JSON text and back with Json.NET, using one shared settings object that can
 * read safeInt and safeFloat values. Work can run directly or be handed to a QueueWorkItem along
 * with an OnComplete callback. The worker methods read their input from the WorkItemArg and write
 * the outcome into its Result field. Failed deserializations are reported to the server log before
 * the exception is thrown again.
 */
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Text;
using System.Web;

public class FileSerializer {
    /// <summary>
    /// Queued work takes a single argument, so the target type and the JSON text travel together in
    /// this object.
    /// </summary>
    private class DesrializeArg {
        public System.Type myType;
        public string data;
    }

    public class safeIntConverter : CustomCreationConverter<safeInt> {
        public override safeInt Create(System.Type objectType) {
            return new safeInt();
        }

        public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
        {
            // The token's value is turned into text and parsed as an int, then converted
            // implicitly to safeInt; a JSON 12 becomes "12" and then 12, while a fractional or
            // null token makes the parse throw.
            safeInt value = int.Parse(reader.Value.ToString());
            return value;
        }
    }

    public class safeFloatConverter : CustomCreationConverter<safeFloat> {
        public override safeFloat Create(System.Type objectType) {
            return new safeFloat();
        }

        public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A JSON 1.5 arrives as a number, becomes the text "1.5", and parses to 1.5f before
            // being converted implicitly to safeFloat.
            safeFloat value = float.Parse(reader.Value.ToString());
            return value;
        }
    }

    static QueueWorkItem queue = new QueueWorkItem();
    public static JsonSerializerSettings setting;
    /// <summary>
    /// The static constructor runs before any static member is first used, so setting is always in
    /// place before the first conversion.
    /// </summary>
    static FileSerializer(){
        var settings = new JsonSerializerSettings();
        settings.Converters.Add(new safeIntConverter());
        settings.Converters.Add(new safeFloatConverter());
        // Dates are written in the form \/Date(milliseconds)\/ instead of ISO text.
        settings.DateFormatHandling = DateFormatHandling.MicrosoftDateFormat;

        setting = settings;
    }


    // ------------------ Serializer -----------------------
    public static void Serialize(object obj, System.Action<object> OnComplete){
        // The JSON string is not returned here; SerializeAsync stores it in the work item's
        // Result.
        queue.QueueWork(SerializeAsync, obj, OnComplete);
    }
    static void SerializeAsync(object data){
        WorkItemArg workItem = (WorkItemArg)data;
        workItem.Result = ConvertToJson(workItem.Arg);
    }
  
    // ----------------- De-serializer ---------------------
    public static void DeserializeAsync<T>(string json, System.Action<object> OnComplete){
        // typeof(T) is captured at the call because the queued worker is not generic and only
        // receives an object.
        queue.QueueWork(DeserializeQueued, new DesrializeArg(){myType = typeof(T), data=json}, OnComplete);
    }
    public static T Deserialize<T>(string json)
    {
        // Runs on the caller's thread with the same settings as the queued path.
        return (T)ConvertFromJson(json, typeof(T));
    }
    static void DeserializeQueued(object data){
        WorkItemArg workItem = (WorkItemArg) data;
        DesrializeArg arg = (DesrializeArg)workItem.Arg;
        workItem.Result = ConvertFromJson(arg.data, arg.myType);
    }

    public static string ConvertToJson(object obj){
        return JsonConvert.SerializeObject(obj, setting);
    }

    public static object ConvertFromJson(string data, System.Type myType){
        try
        {
            // Empty input is only logged along with the current stack trace; Json.NET still
            // decides what comes back or what is thrown.
            if (string.IsNullOrEmpty(data))
            {
                LogToServer.Log("Save-Load", "ConvertFromJson function has empty argument. type is:" + myType.FullName + "\nStackTrace:\n" + Environment.StackTrace);
            }
            return JsonConvert.DeserializeObject(data, myType, setting);
        }
        catch (Exception e)
        {
            // The input is logged as base64 of its UTF-16 bytes, so any characters survive the
            // log, and then the exception goes on to the caller.
            LogToServer.Log("Save-Load", e.Message + "\n" + e.StackTrace + "\nbase64 of data:\n" + Convert.ToBase64String(Encoding.Unicode.GetBytes(data)));
            throw (e);
        }
    }
}
