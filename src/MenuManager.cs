/*
 * Main menu settings. Awake restores the saved board size and opponent into GameMode. The two
 * Change methods cycle each choice, refresh its label and save it to PlayerPrefs, so the game
 * scene and the next launch both see it.
 */
using Assets.Assets.Scripts;
using UnityEngine;
using UnityEngine.UI;

public class MenuManager : MonoBehaviour
{
    public Text size;
    public Text opponent;

    public Animator red;
    public Animator blue;

    void Awake()
    {
        // Missing keys read as 0, giving Small and a two-player game.
        GameMode.Size = (Size)PlayerPrefs.GetInt("GameMode.Size");
        GameMode.Opponent = (Opponent)PlayerPrefs.GetInt("GameMode.Opponent");
        UpdateSizeText();
        UpdateOpponentText();

        // Both animators are optional here; each plays its turn animation only when assigned.
        if (blue != null)
        {
            blue.SetBool("MyTurn", true);
        }
        if (red != null)
        {
            red.SetBool("MyTurn", true);
        }
    }

    public void ChangeSize()
    {
        // The moduli 3 and 4 match the enum counts, so Large wraps to Small and AIHard wraps to
        // Player.
        GameMode.Size = (Size)(((int)GameMode.Size + 1) % 3);
        UpdateSizeText();
        PlayerPrefs.SetInt("GameMode.Size", (int)GameMode.Size);
    }

    public void ChangeOpponent()
    {
        GameMode.Opponent = (Opponent)(((int)GameMode.Opponent + 1) % 4);
        UpdateOpponentText();
        PlayerPrefs.SetInt("GameMode.Opponent", (int)GameMode.Opponent);
    }

    void UpdateSizeText()
    {
        switch (GameMode.Size)
        {
            case Size.Small:
                size.text = "Small";
                break;
            case Size.Medium:
                size.text = "Medium";
                break;
            case Size.Large:
                size.text = "Large";
                break;
            default:
                break;
        }
    }

    void UpdateOpponentText()
    {
        switch (GameMode.Opponent)
        {
            case Opponent.Player:
                opponent.text = "2 Players";
                break;
            case Opponent.AIEasy:
                opponent.text = "Easy AI";
                break;
            case Opponent.AIMedium:
                opponent.text = "Medium AI";
                break;
            case Opponent.AIHard:
                opponent.text = "Hard AI";
                break;
            default:
                break;
        }
    }
}
