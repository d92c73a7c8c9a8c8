using NeoFlow;
using UnityEngine;
using UnityEngine.Purchasing;
using NeoSAUI;

public class PaymentManager : MonoBehaviour
{
}
