using UnityEngine;

/// <summary>
/// Componente da inserire in un gameobject poco prima delle porte di gioco e che generi un trigger che apra la porta.
/// </summary>
[AddComponentMenu("SaloonBrawl_2/Level/Door/Door_Trigger")]
public class Door_Trigger : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
		// Reaches only components on this same GameObject, and with the default options Unity logs
		// an error if none handles OnDoorOpen.
		gameObject.SendMessage("OnDoorOpen");
    }
}
