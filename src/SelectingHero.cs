/*
 * A hero in the selection grid. It shows the asset's sprite and renames its object "Hero_" plus
 * the asset name so SelectedHero can find it. A click picks it when it is not yet picked and a
 * slot is free.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SelectingHero : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    public CardScriptableObjects cardScriptableObjects;

    [SerializeField] Image heroImage;

    public bool isSelected;

    private float pointerDownTime;
    private float pointerUpTime;

    private void Awake()
    {
        Initialize();
    }

    void Initialize()
    {
        heroImage.sprite = cardScriptableObjects.cardSprite;
        gameObject.name = "Hero_" + cardScriptableObjects.name;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        pointerDownTime = Time.time;
        transform.DOScale(0.9f, 0.15f);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        pointerUpTime = Time.time;

        transform.DOScale(1f, 0.15f).SetEase(Ease.OutBack);
    }

    public void ResetSelection()
    {
        isSelected = false;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // A press held for a second or longer is not a pick. For example, down at 2.0 s and up at
        // 3.1 s gives 1.1, so the click is ignored.
        if (pointerUpTime - pointerDownTime >= 1f)
            return;

        if (isSelected)
            return;

        if (!HeroSelectionManager.Instance.ThereAreAvailableSelectedHero())
            return;

        HeroSelectionManager.Instance.SelectHero(this);
        // Marked as picked after the manager has placed it; ResetSelection clears the mark when
        // its slot is emptied.
        isSelected = true;
    }
}
