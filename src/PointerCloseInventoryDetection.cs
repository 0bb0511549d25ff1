/*
 * Closes the inventory a set delay after the pointer leaves this UI element, and re-entering
 * before the delay ends cancels the pending close. Each exit restarts the delay, so at most one
 * close is pending at a time.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;

public class PointerCloseInventoryDetection : MonoBehaviour, IPointerExitHandler, IPointerEnterHandler
{
    [SerializeField] private float delayBeforeClosing;

    private IEnumerator routine;

    public void OnPointerExit(PointerEventData eventData)
    {
        if (routine != null)
        {
            StopCoroutine(routine);
        }

        routine = CloseInventoryCoroutine();
        StartCoroutine(routine);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (routine != null)
        {
            StopCoroutine(routine);
        }

        // Clearing the reference marks that no close is pending.
        routine = null;
    }

    private void CloseInventory()
    {
        // Toggle is called only while both the pointer manager and the inventory report active.
        if (PointerManager.Instance.IsActive && Inventory.Instance.IsActive)
        {
            Inventory.Instance.Toggle();
        }
    }

    private IEnumerator CloseInventoryCoroutine()
    {
        yield return new WaitForSeconds(delayBeforeClosing);
        CloseInventory();
    }
}
