using System;
using System.Globalization;
using Newtonsoft.Json;

/// <summary>
/// An int kept masked in memory with a check copy, so a memory editor neither finds nor changes it
/// unnoticed. Saved to JSON as a plain number.
/// </summary>
[Serializable]
[JsonConverter(typeof(SafeNumberConverter))]
public struct safeInt
{
    int m_Masked;
    int m_Mask;
    int m_Check;

    public safeInt(int value)
    {
        m_Mask = System.Random.Shared.Next();
        m_Masked = value ^ m_Mask;
        m_Check = unchecked(value + m_Mask);
    }

    int Value
    {
        get { return m_Masked ^ m_Mask; }
    }

    // False once the masked value was changed behind this struct's back.
    public bool IntegrityCheck()
    {
        return unchecked(Value + m_Mask) == m_Check;
    }

    public static implicit operator int(safeInt a)
    {
        return a.Value;
    }

    public static implicit operator safeInt(int a)
    {
        return new safeInt(a);
    }

    public static safeInt operator ++(safeInt a)
    {
        return a.Value + 1;
    }

    public static safeInt operator --(safeInt a)
    {
        return a.Value - 1;
    }

    public override string ToString()
    {
        return Value.ToString();
    }

    public string ToString(string format)
    {
        return Value.ToString(format);
    }
}

/// <summary>
/// A float kept masked in memory (its bits), like safeInt.
/// </summary>
[Serializable]
[JsonConverter(typeof(SafeNumberConverter))]
public struct safeFloat
{
    int m_Masked;
    int m_Mask;
    int m_Check;

    public safeFloat(float value)
    {
        int bits = BitConverter.SingleToInt32Bits(value);
        m_Mask = System.Random.Shared.Next();
        m_Masked = bits ^ m_Mask;
        m_Check = unchecked(bits + m_Mask);
    }

    float Value
    {
        get { return BitConverter.Int32BitsToSingle(m_Masked ^ m_Mask); }
    }

    public bool IntegrityCheck()
    {
        return unchecked((m_Masked ^ m_Mask) + m_Mask) == m_Check;
    }

    public static implicit operator float(safeFloat a)
    {
        return a.Value;
    }

    public static implicit operator safeFloat(float a)
    {
        return new safeFloat(a);
    }

    public static bool TryParse(string s, out safeFloat result)
    {
        float value;
        bool ok = float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        result = value;
        return ok;
    }

    public override string ToString()
    {
        return Value.ToString();
    }

    public string ToString(string format)
    {
        return Value.ToString(format);
    }
}

/// <summary>
/// Writes safeInt and safeFloat as plain numbers and reads them back.
/// </summary>
public class SafeNumberConverter : JsonConverter
{
    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(safeInt) || objectType == typeof(safeFloat);
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        if (value is safeInt)
            writer.WriteValue((int)(safeInt)value);
        else
            writer.WriteValue((float)(safeFloat)value);
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        double value = Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture);
        if (objectType == typeof(safeInt))
            return (safeInt)(int)value;
        return (safeFloat)(float)value;
    }
}
