/*
 * Turns pointer events on a Selectable into static events that carry this handler, so listeners
 * anywhere can react without subscribing to each object. Each of the five pointer callbacks drops
 * the event when the Selectable exists but is not interactable; otherwise it raises the matching
 * static event. Listeners read the selectable type, the type id and the object id to tell senders
 * apart.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Selectable))]
public class PointerHandler : MonoBehaviour,
    IPointerClickHandler,
    IPointerDownHandler,
    IPointerEnterHandler,
    IPointerExitHandler,
    IPointerUpHandler
{
    [SerializeField]
    private SelectableType _selectableType = SelectableType.Button;

    [SerializeField]
    private int _objectTypeId = 1;

    [SerializeField]
    private int _objectId = -1;

    /// <summary>
    /// Cached lazily by GetSelectable; RequireComponent ensures the GameObject has one.
    /// </summary>
    private Selectable _selectable;

    /// <summary>
    /// Static, so every subscriber hears every handler in the scene, and subscriptions last beyond
    /// any single instance until the subscriber removes them.
    /// </summary>
    public static event Action<PointerHandler> OnClick;
    public static event Action<PointerHandler> OnEnter;
    public static event Action<PointerHandler> OnDown;
    public static event Action<PointerHandler> OnUp;
    public static event Action<PointerHandler> OnExit;

    public SelectableType GetSelectableType()
    {
        return _selectableType;
    }

    public Selectable GetSelectable()
    {
        if (_selectable == null)
        {
            _selectable = GetComponent<Selectable>();
        }
        return _selectable;
    }

    public int ObjectId => _objectId;

    public int GetObjectTypeId()
    {
        return _objectTypeId;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // A missing Selectable does not block the event; only one that is present and not
        // interactable does.
        if (GetSelectable() != null && !GetSelectable().interactable) { return; }
        OnClick?.Invoke(this);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (GetSelectable() != null && !GetSelectable().interactable) { return; }
        OnDown?.Invoke(this);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (GetSelectable() != null && !GetSelectable().interactable) { return; }
        OnEnter?.Invoke(this);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (GetSelectable() != null && !GetSelectable().interactable) { return; }
        OnExit?.Invoke(this);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (GetSelectable() != null && !GetSelectable().interactable) { return; }
        OnUp?.Invoke(this);
    }
}
