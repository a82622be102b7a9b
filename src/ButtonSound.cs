/*
 * Plays the shared SoundsManager button sound when PlaySound is invoked.
 */
using UnityEngine;

public class ButtonSound : MonoBehaviour
{
    public void PlaySound()
    {
        SoundsManager.instance.Play(SoundsManager.instance.buttonSound);
    }
}
