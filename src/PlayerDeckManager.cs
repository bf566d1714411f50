using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class PlayerDeckManager : MonoBehaviour
{
    public static PlayerDeckManager Instance { get; private set;}

    public PlayerHeroCardData playerHeroCardData;
    public List<CardScriptableObjects> cardScriptableObjectsList;

    private void Awake()
    {
        // Survives scene loads so the chosen deck is still there in the match scene; a lobby
        // loaded again brings a fresh manager, which replaces the one kept from before.
        if (Instance != null && Instance != this) Destroy(Instance.gameObject);
        DontDestroyOnLoad(this);
        Instance = this;
    }

    /// <summary>
    /// Five or more counts as a full deck.
    /// </summary>
    public bool DoneSelectingFull()
    {
        if (cardScriptableObjectsList.Count >= 5)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public async Task SendHeroDataToServer()
    {
        // Rebuilt from scratch each send, so only the current selection is sent, as card names.
        playerHeroCardData = new PlayerHeroCardData();
        playerHeroCardData.heroCardDataList = new List<string>();

        foreach (var cardScriptableObject in cardScriptableObjectsList)
        {
            playerHeroCardData.heroCardDataList.Add(cardScriptableObject.cardData.name);
        }

        await NakamaServer.Instance.ServerRPC_SendHeroData(playerHeroCardData);
    }
}

[System.Serializable]
public class PlayerHeroCardData
{
    public List<string> heroCardDataList;
}
