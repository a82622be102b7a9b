/*
 * Runs the game from a console. Start registers a builder for each scene with Engine, makes the
 * cell prefab and loads MainMenu. Main then reads lines until input ends or Execute returns false,
 * and prints Draw's text after each line. Execute checks whether the loaded scene has a
 * MenuManager or a GameManager to decide which commands apply, and calls the same methods the UI
 * would. It then advances the engine clock so that Update and coroutines run. Draw reads back only
 * visible state: label texts, cell sprites and colours, animator flags and which panels are
 * active.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The engine's host part: builds the scenes MainMenu and Game as the Unity scenes are wired, reads
/// one command a line and prints the screen after each. Sprites, sounds and the share image are
/// blank placeholders with names.
/// </summary>
public static class Example
{
    /// <summary>
    /// Printed as help for any line Execute does not take. Examples are an empty line, "tap 3" with
    /// one number, or "size" while the Game scene is loaded.
    /// </summary>
    const string Commands = "size, opponent, rate, share, play, home, tap X Y, pause, resume, tutorial, close, ads show, ads hide, back, wait S, quit";
    /// <summary>
    /// Start makes this prefab and BuildGame hands it to the Map, so Start must run before the Game
    /// scene is ever loaded.
    /// </summary>
    static GameObject s_cellPrefab;

    public static void Main(string[] args)
    {
        // With no argument, the data folder is a per-user local application data folder, so
        // choices saved there carry over between runs.
        Start(args.Length > 0 ? args[0] : Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "BoardGameExample"));
        System.Console.WriteLine(Draw());
        string line;
        // Stops at end of input or when Execute returns false. That happens on "quit", or once
        // back on the menu has quit the application.
        while ((line = System.Console.ReadLine()) != null && Execute(line))
        {
            System.Console.WriteLine(Draw());
        }
    }

    /// <summary>
    /// A launch: the data folder, the scenes and the cell prefab, then MainMenu.
    /// </summary>
    public static void Start(string dataPath)
    {
        Directory.CreateDirectory(dataPath);
        // The PlayerPrefs stub keeps its file under this path, so the path is set before any scene
        // is built.
        Application.persistentDataPath = dataPath;
        // Clearing the flag lets Start run again in the same process after a quit, as the tests
        // do.
        Engine.HasQuit = false;
        // Register overwrites by name, so calling Start again does not fail on duplicate scenes.
        Engine.Register("MainMenu", BuildMainMenu);
        Engine.Register("Game", BuildGame);
        // The prefab is a template outside the scenes: the scene it is made in is left at once.
        s_cellPrefab = new GameObject("Cell", typeof(Image), typeof(Animator), typeof(Button), typeof(Cell));
        SceneManager.LoadScene("MainMenu");
    }

    /// <summary>
    /// T is appended after the extras, so the extras are added first. For example,
    /// Add&lt;Map&gt;(RectTransform, GridLayoutGroup) gets a RectTransform, and no default
    /// Transform is added. GetComponent then returns that T.
    /// </summary>
    static T Add<T>(params System.Type[] others) where T : Component
    {
        return new GameObject(typeof(T).Name, others.Append(typeof(T)).ToArray()).GetComponent<T>();
    }

    /// <summary>
    /// These assets carry only a name; Letter and the printed sound lines depend on these names.
    /// </summary>
    static T Asset<T>(string name) where T : Object, new()
    {
        return new T { name = name };
    }

    /// <summary>
    /// Panels start inactive. Draw lists a panel only while GameManager has it active.
    /// </summary>
    static GameObject Panel()
    {
        var panel = new GameObject("Panel");
        panel.SetActive(false);
        return panel;
    }

    /// <summary>
    /// Each scene gets its own SoundsManager, because loading a scene drops every object of the
    /// previous one.
    /// </summary>
    static void AddSounds()
    {
        var sounds = Add<SoundsManager>(typeof(AudioSource));
        sounds.buttonSound = Asset<AudioClip>("Button");
        sounds.player1MoveSound = Asset<AudioClip>("Player1Move");
        sounds.player2MoveSound = Asset<AudioClip>("Player2Move");
        sounds.winSound = Asset<AudioClip>("Win");
        sounds.loseSound = Asset<AudioClip>("Lose");
    }

    static void BuildMainMenu()
    {
        AddSounds();
        var menu = Add<MenuManager>();
        menu.size = Add<Text>();
        menu.opponent = Add<Text>();
        menu.red = Add<Animator>();
        menu.blue = Add<Animator>();
        Add<NavigationManager>();
        Add<QuitOnBack>();
        Add<RateApp>();
        Add<ShareApp>().ShareImage = new Texture2D(256, 256) { name = "Share" };
        Add<AdsController>();
        Add<ButtonSound>();
    }

    static void BuildGame()
    {
        AddSounds();
        // The Map reads its cell size from this rect. The tests show 630 wide on 7 columns giving
        // cells of 90.
        var map = Add<Map>(typeof(RectTransform), typeof(GridLayoutGroup));
        map.GetComponent<RectTransform>().rect = new Rect(0, 0, 1008, 1008);
        map.cellPrefab = s_cellPrefab;
        map.playersSprites = new[] { Asset<Sprite>("Red"), Asset<Sprite>("Blue") };
        map.emptySprite = Asset<Sprite>("Empty");
        var game = Add<GameManager>();
        game.pausePanel = Panel();
        game.gameOverPanel = Panel();
        game.tutorialPanel = Panel();
        game.player1Score = Add<Text>();
        game.player2Score = Add<Text>();
        game.winnerText = Add<Text>();
        game.red = Add<Animator>();
        game.blue = Add<Animator>();
        // Player 1's label starts shown and player 2's hidden; Draw prints whichever is active,
        // with the line break turned into a space.
        game.player1Turn = Add<Text>();
        game.player1Turn.text = "Player 1's\r\nturn";
        game.player2Turn = Add<Text>();
        game.player2Turn.gameObject.SetActive(false);
        Add<NavigationManager>();
        // In the Game scene, back loads MainMenu. The menu's QuitOnBack has no scene set, and
        // there back quits, as the tests check.
        Add<QuitOnBack>().sceneName = "MainMenu";
        // The Game scene's banner is hidden as soon as it loads; "ads show" brings it up.
        Add<AdsController>().hideByDefault = true;
    }

    /// <summary>
    /// Carries out one command, then runs the engine's clock for 3 seconds. False once the game has
    /// quit or on quit.
    /// </summary>
    public static bool Execute(string line)
    {
        // Splits on spaces and drops empty entries, so repeated spaces are harmless.
        var words = line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
        // The command is the first word, or the first two after "ads". For example, "tap 3 4"
        // gives "tap" with its numbers still in words, and "ads show" stays whole. An empty line
        // yields an empty command and falls to the help text.
        var command = string.Join(" ", words.Take(words.FirstOrDefault() == "ads" ? 2 : 1));
        // Only one of the two managers is present, depending on the loaded scene; the guards below
        // pick the commands that scene offers.
        var menu = Object.FindObjectOfType<MenuManager>();
        var game = Object.FindObjectOfType<GameManager>();
        // Stays 0 for every command except a valid wait.
        double seconds = 0;
        switch (command)
        {
            case "size" when menu != null:
                Click(menu.ChangeSize);
                break;
            case "opponent" when menu != null:
                Click(menu.ChangeOpponent);
                break;
            case "rate" when menu != null:
                Click(Object.FindObjectOfType<RateApp>().Rate);
                break;
            case "share" when menu != null:
                Click(Object.FindObjectOfType<ShareApp>().Share);
                break;
            case "play" when menu != null:
                Object.FindObjectOfType<NavigationManager>().StartGame();
                break;
            case "home" when game != null:
                Object.FindObjectOfType<NavigationManager>().GoHome();
                break;
            case "tap" when game != null && words.Length == 3:
                Tap(words[1], words[2]);
                break;
            case "pause" when game != null:
                game.PauseGame();
                break;
            case "resume" when game != null:
                game.ResumeGame();
                break;
            case "tutorial" when game != null:
                game.ShowTutorial();
                break;
            case "close" when game != null:
                game.HideTutorial();
                break;
            case "ads show":
                Object.FindObjectOfType<AdsController>().ShowBanner();
                break;
            case "ads hide":
                Object.FindObjectOfType<AdsController>().HideBanner();
                break;
            case "back":
                Engine.Press(KeyCode.Escape);
                break;
            // Invariant parsing reads "1.5" the same in any locale. A word that does not parse
            // falls to the help text.
            case "wait" when words.Length == 2 && double.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds):
                break;
            case "quit":
                // Returns without advancing the clock.
                return false;
            default:
                System.Console.WriteLine("Commands: " + Commands);
                // Unknown lines do not advance the clock either, and the loop goes on.
                return true;
        }
        // Every accepted command is followed by 3 seconds of frames, so timed coroutines it
        // started can finish. For example, "wait 2" runs 5 seconds, which is 50 frames of 0.1
        // seconds.
        Engine.Run(seconds + 3);
        // Application.Quit sets HasQuit, so "back" on the menu ends the loop here.
        return !Engine.HasQuit;
    }

    /// <summary>
    /// A menu button: ButtonSound plays, then the button's own action runs.
    /// </summary>
    static void Click(System.Action action)
    {
        // The button sound plays before the action, matching the order the menu buttons use.
        Object.FindObjectOfType<ButtonSound>().PlaySound();
        action();
    }

    static void Tap(string column, string row)
    {
        var cells = Map.instance.cells;
        int x, y;
        // x is the column, the array's first index, matching Draw. Cells outside the board,
        // unparsable numbers and non-interactable cells are ignored, as a disabled button would
        // be.
        if (int.TryParse(column, out x) && int.TryParse(row, out y) && x >= 0 && y >= 0 && x < cells.GetLength(0) && y < cells.GetLength(1)
            && cells[x, y].GetComponent<Button>().interactable)
        {
            cells[x, y].OnClick();
        }
    }

    /// <summary>
    /// The screen as a phone shows it: the scene, then the menu's labels or the board (R red, B
    /// blue, . empty, + empty in green, lower case selected), the turn text and the open panels.
    /// </summary>
    public static string Draw()
    {
        // The scene name is always the first line, which the tests use to tell scenes apart.
        var screen = new StringBuilder(SceneManager.GetActiveScene().name + "\n");
        var menu = Object.FindObjectOfType<MenuManager>();
        var game = Object.FindObjectOfType<GameManager>();
        if (menu != null)
        {
            screen.Append("Size: " + menu.size.text + "\nOpponent: " + menu.opponent.text + "\n");
        }
        if (game != null)
        {
            var cells = Map.instance.cells;
            // Rows are the outer loop, so each printed line is one y, read left to right by x.
            for (var y = 0; y < cells.GetLength(1); y++)
            {
                for (var x = 0; x < cells.GetLength(0); x++)
                {
                    screen.Append(Letter(cells[x, y]));
                }
                screen.Append('\n');
            }
            // Only one turn label is active at a time; the AI's turn shows in the player 2 label.
            var turn = game.player1Turn.gameObject.activeSelf ? game.player1Turn : game.player2Turn;
            screen.Append(turn.text.Replace("\r\n", " ") + "\n");
            screen.Append(game.pausePanel.activeSelf ? "Paused\n" : "");
            screen.Append(game.tutorialPanel.activeSelf ? "Tutorial\n" : "");
            // The score line appears only once the game-over panel is showing.
            if (game.gameOverPanel.activeSelf)
            {
                screen.Append(game.player1Score.text + " - " + game.player2Score.text + " " + game.winnerText.text.Replace("\r\n", " ") + "\n");
            }
        }
        return screen.ToString();
    }

    static char Letter(Cell cell)
    {
        var image = cell.GetComponent<Image>();
        // The sprite name decides the side. An empty cell tinted green is a reachable target,
        // shown as '+'.
        var letter = image.sprite.name == "Red" ? 'R' : image.sprite.name == "Blue" ? 'B' : image.color == Color.green ? '+' : '.';
        // A cell whose animator has "selected" set prints in lower case. For example, a selected
        // red cell prints as 'r'.
        return cell.GetComponent<Animator>().GetBool("selected") ? char.ToLower(letter) : letter;
    }
}
