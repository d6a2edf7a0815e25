/*
 * Its Start and Update bodies are empty, so it changes nothing at runtime.
 */
using UnityEngine;
public class WaveInformations : MonoBehaviour
{
    private void Start()
    {

    }
    private void Update()
    {

    }
}
