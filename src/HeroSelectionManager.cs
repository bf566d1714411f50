/*
 * Manages picking heroes for the player's deck. A picked hero fills the first free SelectedHero
 * slot and is added both to this manager's list and to PlayerDeckManager's. Removals take it out
 * of both lists. Confirm hides the panel through its CanvasGroup only once exactly five heroes are
 * held.
 */
using System.Collections.Generic;
using UnityEngine;

public class HeroSelectionManager : MonoBehaviour
{
    public static HeroSelectionManager Instance { get; private set;}
    public SelectedHero[] selectedHeroes;
    public List<CardScriptableObjects> cardScriptableObjectsList;

    CanvasGroup canvasGroup;


    private void Awake()
    {
        Instance = this;
        canvasGroup = GetComponent<CanvasGroup>();
    }

    public void SelectHero(SelectingHero selectingHero)
    {
        // Only the first empty slot is filled. If every slot is taken, the hero is added to
        // neither list.
        foreach (var item in selectedHeroes)
        {
            if (!item.isSelected)
            {
                item.SelectHero(selectingHero);
                cardScriptableObjectsList.Add(selectingHero.cardScriptableObjects);
                PlayerDeckManager.Instance.cardScriptableObjectsList.Add(selectingHero.cardScriptableObjects);
                break;
            }
        }
    }

    public bool ThereAreAvailableSelectedHero()
    {
        var numOfSelected = 0;
        foreach (var item in selectedHeroes)
        {
            if(item.isSelected) numOfSelected++;
        }

        // Reports no free slot only when exactly five slots are selected, matching the five heroes
        // Confirm requires.
        if (numOfSelected == 5)
        {
            return false;
        }

        return true;
    }

    public void ResetSelection(CardScriptableObjects cardScriptableObjects)
    {
        cardScriptableObjectsList.Remove(cardScriptableObjects);
        // Both lists are changed together so the deck sent later matches what the slots show.
        PlayerDeckManager.Instance.cardScriptableObjectsList.Remove(cardScriptableObjects);
    }

    public void Confirm()
    {
        if (cardScriptableObjectsList.Count != 5)
            return;

        Hide();
    }

    /// <summary>
    /// Show and Hide set all three properties, so a hidden panel is invisible and also ignores
    /// input and raycasts.
    /// </summary>
    public void Show()
    {
        canvasGroup.alpha = 1f;
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
    }

    public void Hide()
    {
        canvasGroup.alpha = 0f;
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
    }
}
