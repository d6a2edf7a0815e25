/*
 * An empty MonoBehaviour with no fields or methods, so adding it changes no behaviour.
 */
using UnityEngine;

public class PaymentRecoveryTester : MonoBehaviour
{
}
