/*
 * Asset that pairs one card's data with its sprite.
 */
using Cards;
using UnityEngine;

[CreateAssetMenu()]
public class CardScriptableObjects : ScriptableObject
{
    public CardData cardData;
    public Sprite cardSprite;
}
