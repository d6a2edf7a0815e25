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
        Assert.True(RunUntil(() => FileHelper.FileExists("Data.data") && FileHelperNew.FileExists("Data2.data")));
        Frames(30);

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
        Assert.ThrowsAny<CryptographicException>(() => SecurityHelper.Decrypt(saved, "device-2" + 2911));
    }
}
