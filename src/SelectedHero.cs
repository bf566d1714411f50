/*
 * A slot that shows a chosen hero. SelectHero fills it from a SelectingHero and marks it taken.
 * Releasing the pointer on a filled slot empties it and removes the hero from the manager's lists.
 * It also frees the matching hero in the selection grid so that hero can be picked again.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SelectedHero : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    private CardScriptableObjects cardScriptableObjects;
    [HideInInspector] public bool isSelected;

    [SerializeField] Image heroImage;
    [SerializeField] TextMeshProUGUI heroName;

    private void Awake()
    {
        heroImage.sprite = null;
        heroName.text = "";
    }

    public void SelectHero(SelectingHero selectingHero)
    {
        isSelected = true;
        cardScriptableObjects = selectingHero.cardScriptableObjects;

        heroImage.sprite = cardScriptableObjects.cardSprite;
        heroName.text = HeroNameStringFormatter.FormatCapitalizedString(cardScriptableObjects.cardData.name);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        transform.DOScale(0.9f, 0.15f);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        transform.DOScale(1f, 0.15f).SetEase(Ease.OutBack);

        // An empty slot only plays the release animation.
        if (!isSelected)
            return;

        // Reset
        isSelected = false;
        heroImage.sprite = null;
        heroName.text = "";

        // Finds the grid entry by the "Hero_" plus asset name that SelectingHero gives its object
        // in Initialize, so both must use the same asset name.
        var fromSelectionHeroCard = GameObject.Find("Hero_" + cardScriptableObjects.name).GetComponent<SelectingHero>();
        HeroSelectionManager.Instance.ResetSelection(cardScriptableObjects);
        fromSelectionHeroCard.ResetSelection();
    }
}
