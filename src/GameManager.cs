/*
 * Runs one match: tracks whose turn it is, turns cell clicks into selections and moves, applies
 * captures, detects the end of the game, and drives the turn, pause, tutorial and result UI. Cells
 * are owned by 0 (first player), 1 (second player) or Int32.MaxValue (empty). A human move flows
 * through SelectCell, SelectCellImpl, TakeOverAroundLocation and IsGameOver, then
 * MoveToNextPlayer, which starts the AIPlay coroutine when an AI plays second. AIPlay replays its
 * chosen move through the same SelectCellImpl calls, and m_isPaused is shared by the click guard
 * and the AI coroutine.
 */
using Assets.Assets.Scripts;
using Assets.Assets.Scripts.AI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    public static GameManager instance;

    [Header("Panels")]
    public GameObject pausePanel;
    public GameObject gameOverPanel;
    public GameObject tutorialPanel;

    [Header("Results Objects")]
    public UnityEngine.UI.Text player1Score;
    public UnityEngine.UI.Text player2Score;
    public UnityEngine.UI.Text winnerText;

    [Header("Animations")]
    public Animator red;
    public Animator blue;
    public UnityEngine.UI.Text player1Turn;
    public UnityEngine.UI.Text player2Turn;

    /// <summary>
    /// Either 0 or 1; the second player is the AI whenever GameMode.Opponent is not Player.
    /// </summary>
    int m_currentPlayerIndex;
    Cell m_selectedCell;
    bool m_gameOver;
    int m_winner;
    /// <summary>
    /// Filled by IsGameOver and read by StartGameOverAnimation for the final scores.
    /// </summary>
    Dictionary<int, int> m_playerToCount;
    int m_boardSize;
    bool m_isPaused;
    private ABPruning m_ai;
    private AudioSource m_audioSource;

    /// <summary>
    /// Expects Map to have built its cells already, since UpdateSelectableCells reads
    /// Map.instance.cells. The tutorial opens only on first launch: the preference defaults to 1
    /// and is set to 0 once it has been shown.
    /// </summary>
    void Awake()
    {
        instance = this;
        m_audioSource = FindObjectOfType<AudioSource>();
        m_boardSize = GameMode.GetBoardSize();
        m_currentPlayerIndex = 0;
        red.SetBool("MyTurn", true);
        if (GameMode.Opponent != Opponent.Player)
        {
            m_ai = GameMode.GetAI();
        }
        UpdateSelectableCells();

        if (PlayerPrefs.GetInt("ShowTutorial", 1) == 1)
        {
            ShowTutorial();
            PlayerPrefs.SetInt("ShowTutorial", 0);
        }
    }

    /// <summary>
    /// While a cell is selected, empty cells within distance 2 of it turn green; every other cell
    /// is reset to white.
    /// </summary>
    void UpdateSelectableCells()
    {
        var cells = Map.instance.cells;
        var sizeX = cells.GetLength(0);
        var sizeY = cells.GetLength(1);
        Cell cell;
        for (int x = 0; x < sizeX; x++)
        {
            for (int y = 0; y < sizeY; y++)
            {
                cell = cells[x, y];

                if (cell.owner == m_currentPlayerIndex)
                {
                    cell.SetHighlight();
                }
                else if (cell.owner == Int32.MaxValue && m_selectedCell != null && CellExtension.Distance(m_selectedCell, cell) <= 2)
                {
                    cell.SetHighlight(Color.green);
                }
                else
                {
                    cell.SetHighlight();
                }
            }
        }
    }

    /// <summary>
    /// Entry point for human clicks. Clicks are ignored while paused or while the AI is to move, so
    /// against an AI only AIPlay makes the second player's moves.
    /// </summary>
    public void SelectCell(Cell cell)
    {
        if (m_isPaused)
        {
            return;
        }
        if (m_currentPlayerIndex == 1 && GameMode.Opponent != Opponent.Player)
        {
            return;
        }
        SelectCellImpl(cell);
    }

    /// <summary>
    /// Clicking one's own cell selects it. Clicking an empty cell while a selection exists performs
    /// the move if the distance is 2 or less, and otherwise drops the selection; any other click
    /// also drops it. Highlights are refreshed at the end in every case.
    /// </summary>
    private void SelectCellImpl(Cell cell)
    {
        if (cell.owner == m_currentPlayerIndex)  // Select my cell
        {
            if (m_selectedCell != null)
            {
                m_selectedCell.SetSelection(false);
            }
            m_selectedCell = cell;
            m_selectedCell.SetSelection(true);
        }
        else if (cell.owner == Int32.MaxValue && m_selectedCell != null)  // From my cell to empty cell
        {
            var distance = CellExtension.Distance(m_selectedCell, cell);
            if (distance > 2)
            {
                // Invalid move
                if (m_selectedCell != null)
                {
                    m_selectedCell.SetSelection(false);
                }
                m_selectedCell = null;
            }
            else
            {
                if (m_currentPlayerIndex == 0)
                {
                    SoundsManager.instance.Play(SoundsManager.instance.player1MoveSound);
                }
                else if (m_currentPlayerIndex == 1)
                {
                    SoundsManager.instance.Play(SoundsManager.instance.player2MoveSound);
                }
                // The target is claimed before the capture, and the source is emptied only
                // afterwards. A jump source is two cells away, so it lies outside the 3x3 capture
                // block either way.
                cell.owner = m_currentPlayerIndex;
                TakeOverAroundLocation(cell.Location, m_currentPlayerIndex);  // Score
                if (distance == 2)  // Move
                {
                    m_selectedCell.owner = Int32.MaxValue;
                }
                if (m_selectedCell != null)
                {
                    m_selectedCell.SetSelection(false);  // Remove selection
                }
                m_selectedCell = null;
                // On game over the board is locked and the turn never passes.
                if (IsGameOver())
                {
                    Map.instance.DisableAll();
                    StartGameOverAnimation();
                }
                else
                {
                    MoveToNextPlayer();
                }
            }
        }
        else
        {
            if (m_selectedCell != null)
            {
                m_selectedCell.SetSelection(false);
            }
            m_selectedCell = null;
        }
        UpdateSelectableCells();
    }

    /// <summary>
    /// Alternates between 0 and 1. AIPlay is started by name, so it runs as a coroutine on this
    /// component.
    /// </summary>
    void MoveToNextPlayer()
    {
        m_currentPlayerIndex = (m_currentPlayerIndex + 1) % 2;

        red.SetBool("MyTurn", m_currentPlayerIndex == 0);
        blue.SetBool("MyTurn", m_currentPlayerIndex == 1);

        if (m_currentPlayerIndex == 1 && GameMode.Opponent != Opponent.Player)
        {
            StartCoroutine("AIPlay");
        }

        player1Turn.gameObject.SetActive(m_currentPlayerIndex == 0);
        player2Turn.gameObject.SetActive(m_currentPlayerIndex == 1);
        // The second player's label names the AI whenever an AI opponent is selected.
        player2Turn.text = GameMode.Opponent == Opponent.Player ? "Player 2's\r\nturn" : "AI's\r\nturn";
    }

    /// <summary>
    /// Waits a second, snapshots the board with Map.ToArray (first player as 1, second as -1) and
    /// asks the AI for a minimizing move. The pooled snapshot is returned in the finally block,
    /// which also runs on the early yield break. The coroutine then waits out any pause and clicks
    /// the source and, a second later, the target through SelectCellImpl, which bypasses
    /// SelectCell's AI-turn guard.
    /// </summary>
    IEnumerator AIPlay()
    {
        if (m_ai == null || m_gameOver)
        {
            yield break;
        }

        yield return new WaitForSeconds(1);
        //AI Play
        int[,] cells = Map.instance.ToArray();
        Move nextMove;
        try
        {
            if (m_ai == null || m_gameOver)
            {
                yield break;
            }

            nextMove = m_ai.RandomTop(cells);
        }
        finally
        {
            Pool.Return(cells);
        }

        if (m_gameOver)
        {
            yield break;
        }

        // The move is computed before this pause check, so a pause delays only the move's display
        // on the board.
        while (m_isPaused)
        {
            yield return new WaitForSeconds(1);
        }

        // With no legal move the AI passes, and the turn goes back.
        if (nextMove == null)
        {
            MoveToNextPlayer();
            yield break;
        }

        Cell sourceCell = Map.instance.cells[(int)nextMove.From.x, (int)nextMove.From.y];
        SelectCellImpl(sourceCell);

        yield return new WaitForSeconds(1);

        while (m_isPaused)
        {
            yield return new WaitForSeconds(2);
        }

        Cell toCell = Map.instance.cells[(int)nextMove.To.x, (int)nextMove.To.y];
        SelectCellImpl(toCell);
    }

    /// <summary>
    /// Converts every occupied cell in the 3x3 block around location, clamped to the board, to
    /// currentPlayerIndex. Own cells are rewritten unchanged and empty cells stay empty. A move to
    /// (6,6) on a 7x7 board checks x and y 5..6.
    /// </summary>
    void TakeOverAroundLocation(Vector2 location, int currentPlayerIndex)
    {
        int xStart = (int)System.Math.Max(0, location.x - 1);
        int xEnd = (int)System.Math.Min(location.x + 1, m_boardSize - 1);
        int yStart = (int)System.Math.Max(0, location.y - 1);
        int yEnd = (int)System.Math.Min(location.y + 1, m_boardSize - 1);
        for (int i = xStart; i <= xEnd; i++)
        {
            for (int j = yStart; j <= yEnd; j++)
            {
                if (Map.instance.cells[i, j].owner != Int32.MaxValue)
                {
                    Map.instance.cells[i, j].owner = currentPlayerIndex;
                }
            }
        }
    }

    /// <summary>
    /// Counts cells per owner and ends the game in two cases. If no cell is empty, the larger count
    /// wins and a tie gives Int32.MaxValue; otherwise the game also ends when either player has no
    /// cells left. Any result other than a first-player win, including a tie, takes the else
    /// branch, so against an AI the lose sound plays. Achievements unlock only for a first-player
    /// win or a loss to the easy AI.
    /// </summary>
    bool IsGameOver()
    {
        m_playerToCount = new Dictionary<int, int>(3);
        m_playerToCount[Int32.MaxValue] = 0;
        m_playerToCount[0] = 0;
        m_playerToCount[1] = 0;

        Cell cell;
        var cells = Map.instance.cells;
        var sizeX = cells.GetLength(0);
        var sizeY = cells.GetLength(1);
        for (int x = 0; x < sizeX; x++)
        {
            for (int y = 0; y < sizeY; y++)
            {
                cell = cells[x, y];
                // Owners are only 0, 1 or Int32.MaxValue, the three keys seeded above; any other
                // value would make the dictionary read throw.
                m_playerToCount[cell.owner]++;
            }
        }

        if (m_playerToCount[Int32.MaxValue] == 0)
        {
            m_gameOver = true;
            if (m_playerToCount[0] > m_playerToCount[1])
            {
                m_winner = 0;
            }
            else if (m_playerToCount[0] < m_playerToCount[1])
            {
                m_winner = 1;
            }
            else
            {
                m_winner = Int32.MaxValue;
            }
        }
        else if (m_playerToCount[0] == 0)
        {
            m_gameOver = true;
            m_winner = 1;
        }
        else if (m_playerToCount[1] == 0)
        {
            m_gameOver = true;
            m_winner = 0;
        }

        if (m_gameOver)
        {
            if (m_winner == 0)
            {
                if (GameMode.Opponent != Opponent.Player)
                {
                    SoundsManager.instance.Play(SoundsManager.instance.winSound);
                }
                switch (GameMode.Opponent)
                {
                    case Opponent.Player:
                        SocialManager.Instance.UnlockAchievement("YOUR_ACHIEVEMENT_ID_WIN_TWO_PLAYERS");
                        break;
                    case Opponent.AIEasy:
                        SocialManager.Instance.UnlockAchievement("YOUR_ACHIEVEMENT_ID_BEAT_EASY_AI");
                        break;
                    case Opponent.AIMedium:
                        SocialManager.Instance.UnlockAchievement("YOUR_ACHIEVEMENT_ID_BEAT_MEDIUM_AI");
                        break;
                    case Opponent.AIHard:
                        SocialManager.Instance.UnlockAchievement("YOUR_ACHIEVEMENT_ID_BEAT_HARD_AI");
                        break;
                    default:
                        break;
                }
            }
            else
            {
                if (GameMode.Opponent != Opponent.Player)
                {
                    SoundsManager.instance.Play(SoundsManager.instance.loseSound);
                }
                if (GameMode.Opponent == Opponent.AIEasy)
                {
                    SocialManager.Instance.UnlockAchievement("YOUR_ACHIEVEMENT_ID_LOSE_TO_EASY_AI");
                }
            }
        }

        return m_gameOver;
    }

    void StartGameOverAnimation()
    {
        red.SetBool("MyTurn", false);
        blue.SetBool("MyTurn", false);
        player1Score.text = m_playerToCount[0].ToString();
        player2Score.text = m_playerToCount[1].ToString();
        // Shows the winner index plus one, so winner 1 reads as Player 2.
        winnerText.text = string.Format("Player {0}\r\nWins", m_winner + 1);
        gameOverPanel.SetActive(true);
    }

    /// <summary>
    /// Turn animations stop, and m_isPaused blocks clicks and holds AIPlay in its wait loops.
    /// </summary>
    public void PauseGame()
    {
        red.SetBool("MyTurn", false);
        blue.SetBool("MyTurn", false);
        SoundsManager.instance.Play(SoundsManager.instance.buttonSound);
        m_isPaused = true;
        pausePanel.SetActive(true);
    }

    /// <summary>
    /// Restores only the current player's turn animation.
    /// </summary>
    public void ResumeGame()
    {
        SoundsManager.instance.Play(SoundsManager.instance.buttonSound);
        if (m_currentPlayerIndex == 0)
        {
            red.SetBool("MyTurn", true);
        }
        else
        {
            blue.SetBool("MyTurn", true);
        }
        m_isPaused = false;
        pausePanel.SetActive(false);
    }

    public void ShowTutorial()
    {
        red.SetBool("MyTurn", false);
        blue.SetBool("MyTurn", false);
        SoundsManager.instance.Play(SoundsManager.instance.buttonSound);
        m_isPaused = true;
        tutorialPanel.SetActive(true);
    }

    /// <summary>
    /// If the tutorial was opened from the pause panel, the game stays paused. Otherwise ResumeGame
    /// clears the pause that ShowTutorial set.
    /// </summary>
    public void HideTutorial()
    {
        tutorialPanel.SetActive(false);

        if (pausePanel.activeSelf)
        {
            tutorialPanel.SetActive(false);
        }
        else
        {
            ResumeGame();
        }
    }
}
