/*
 * Checks saving. Data written by UserManager and MenusData in one session is read back after the
 * engine is reset, SecurityHelper refuses a save opened with a different password, and safeInt
 * serializes as a plain number while its integrity check notices a changed masked field.
 */
using System.Collections.Generic;
using System.Reflection;
using StandIn;
using System.Security.Cryptography;
using System.Text;
using Xunit;

public class SaveTests : GameTest
{
    [Fact]
    public void Progress_saved_in_one_session_is_read_back_by_the_next()
    {
        UserManager.Instance.userProfile.NickName = "Sara";
        UserManager.Instance.SaveToFile();
        MenusData.Instance.errorCount = 2;
        MenusData.Instance.SaveDataToFile();
        // The test waits until both files exist, then runs 30 more frames before the reset.
        Assert.True(RunUntil(() => FileHelper.FileExists("Data.data") && FileHelperNew.FileExists("Data2.data")));
        Frames(30);

        // Engine.Reset followed by NewSession leaves only the files, so the nickname and
        // errorCount must come from them.
        Engine.Reset();
        NewSession();
        Assert.Equal("Sara", UserManager.Instance.userProfile.NickName);
        Assert.Equal(2, MenusData.Instance.errorCount);
    }

    [Fact]
    public void A_save_file_opened_with_another_password_is_refused()
    {
        byte[] saved = SecurityHelper.Encrypt(Encoding.UTF8.GetBytes("{\"a\":1}"), "device-1" + 2911);

        Assert.Equal("{\"a\":1}", Encoding.UTF8.GetString(SecurityHelper.Decrypt(saved, "device-1" + 2911)));
        // Decrypting with another password throws a CryptographicException instead of returning
        // wrong bytes.
        Assert.ThrowsAny<CryptographicException>(() => SecurityHelper.Decrypt(saved, "device-2" + 2911));
    }

    [Fact]
    public void Safe_numbers_are_saved_as_plain_numbers_and_notice_tampering()
    {
        Dictionary<string, safeInt> saved = new Dictionary<string, safeInt> { { "cash", 1500 } };
        string json = FileHelper.ConvertToJson<Dictionary<string, safeInt>>(saved);
        Assert.Equal("{\"cash\":1500}", json);
        // Reading the JSON back gives the same 1500 through the int conversion.
        Assert.Equal(1500, (int)((Dictionary<string, safeInt>)FileHelper.ConvertFromJson<Dictionary<string, safeInt>>(json))["cash"]);

        // Held as object so that the reflection write below changes the same instance the check
        // then reads.
        object cash = saved["cash"];
        Assert.True(((safeInt)cash).IntegrityCheck());
        FieldInfo masked = typeof(safeInt).GetField("m_Masked", BindingFlags.NonPublic | BindingFlags.Instance);
        // Flipping the lowest bit of m_Masked is enough to make IntegrityCheck fail.
        masked.SetValue(cash, (int)masked.GetValue(cash) ^ 1);
        Assert.False(((safeInt)cash).IntegrityCheck());
    }
}
