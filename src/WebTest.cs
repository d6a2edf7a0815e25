/*
 * Empty component with only an explicit parameterless constructor.
 */
using UnityEngine;

public class WebTest : MonoBehaviour
{
   public WebTest()
    {

    }
}
