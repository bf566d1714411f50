/*
 * Sets the static IsPlayer flag, shared by every instance, from this object's name when Start
 * runs.
 */
using UnityEngine;
using Cards;
public class Graveyard : MonoBehaviour
{
    public static bool IsPlayer;
    public static Transform Transform;
    private void Start()
    {
        if(name == "Graveyard (Player)")
        {
            IsPlayer = true;
        } else
        {
            IsPlayer = false;
        }
    }
}
