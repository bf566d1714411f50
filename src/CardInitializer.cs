/*
 * Turns a slot object into a concrete card at runtime. The CardData name is resolved as a type
 * name, that component is added and initialized with the data, and the initializer then destroys
 * itself. In testing mode Awake does this from the assigned asset. Hand cards also initialize the
 * Slot and wait 100 ms before the self-destroy, while hero cards skip both steps.
 */
using EditorAttributes;
using System.Threading.Tasks;
using Cards;
using UnityEngine;

public class CardInitializer : MonoBehaviour
{
    public bool isTesting;
    
    public CardData cardData;
    private Card card;
    
    [SerializeField] private Slot slot;
    
    [ButtonField(nameof(Testing_InitializeInHand))]
    [SerializeField]
    private Void test;
    
    public CardScriptableObjects cardScriptableObjects;

    private void Awake()
    {
        slot = GetComponent<Slot>();
        if (isTesting)
        {
            Testing_InitializeInHand();
        }
    }

    public async void Testing_InitializeInHand()
    {
        cardData = cardScriptableObjects.cardData;
        // The data's name must resolve to a Card subclass type, because the added component is
        // then fetched as Card.
        var componentType = System.Type.GetType(cardData.name);
        gameObject.AddComponent(componentType);
        
        card = GetComponent<Card>();
        card.Initialize(cardData);
        slot.Initialize();
        await Task.Delay(100);
        
        Destroy(this);
    }

    public async void InitializeInHand(CardData cd)
    {
        cardData = cd;
        var componentType = System.Type.GetType(cd.name);
        gameObject.AddComponent(componentType);
        card = GetComponent<Card>();
        card.Initialize(cd);
        slot.Initialize();
        await Task.Delay(100);
        
        Destroy(this);
    }

    public void InitializeHeroCard(CardData cd)
    {
        cardData = cd;
        var componentType = System.Type.GetType(cd.name);
        gameObject.AddComponent(componentType);
        card = GetComponent<Card>();
        card.Initialize(cardData);
        
        Destroy(this);
    }
}
