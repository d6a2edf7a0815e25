/*
 * Reads the certificate code from the Android helper once at start and draws it across the whole
 * screen, showing NULL when it is null or empty.
 */
using UnityEngine;

public class ShowCertificate : MonoBehaviour
{

    private string certificate;

    // Use this for initialization
    void Start()
    {
        certificate = AndroidHelper.Instance.GetCertificateCode();
    }

    void OnGUI()
    {
        var text = string.IsNullOrEmpty(certificate) ? "NULL" : certificate;
        GUI.Label(new Rect(0, 0, Screen.width, Screen.height), text);
    }
}
