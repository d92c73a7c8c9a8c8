/*
 * Declares a MonoBehaviour component that defines no fields or methods of its own.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class PaymentManager : MonoBehaviour
{
}
