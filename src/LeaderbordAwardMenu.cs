/*
 * Declares an empty menu component with no fields or methods.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class LeaderbordAwardMenu : MonoBehaviour
{
}
