using UnityEngine;

/// <summary>
/// Holds the game's sound clips and plays them on this object's AudioSource. Each scene has one, and
/// instance points at the loaded scene's.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class SoundsManager : MonoBehaviour
{
    public static SoundsManager instance;

    public AudioClip buttonSound;
    public AudioClip player1MoveSound;
    public AudioClip player2MoveSound;
    public AudioClip winSound;
    public AudioClip loseSound;

    AudioSource m_audioSource;

    void Awake()
    {
        instance = this;
        m_audioSource = GetComponent<AudioSource>();
    }

    public void Play(AudioClip clip)
    {
        m_audioSource.PlayOneShot(clip);
    }
}
