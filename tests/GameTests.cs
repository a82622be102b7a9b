/*
 * Runs the example end to end under xUnit. Each test's constructor resets Screen, sends the
 * console into a StringWriter and calls Example.Start on a new temporary folder; Dispose restores
 * the console and deletes the folder. Most tests drive the game with Execute commands through Run
 * and read the board through Draw. They also check the sound, banner, Java and achievement lines
 * gathered in Output. Some set cell owners or call OnClick and Engine.Run directly, to build
 * positions or time the AI exactly. The last tests call Board, ABPruning and Pool directly on int
 * grids. Tests run one at a time because they share static state such as Engine, Console and
 * Screen.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Assets.Scripts;
using Assets.Assets.Scripts.AI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test launches the example on a fresh data folder and reads what the stand-ins print.
/// </summary>
public class GameTests : IDisposable
{
    /// <summary>
    /// Kept so that Dispose can restore the real console.
    /// </summary>
    readonly TextWriter m_console = Console.Out;
    readonly StringWriter m_output = new StringWriter();
    /// <summary>
    /// A new folder per test means saved choices always start empty.
    /// </summary>
    readonly string m_dataPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

    public GameTests()
    {
        // Statics outlive a test, and one test switches to landscape, so the portrait size is set
        // again here.
        Screen.width = 1080;
        Screen.height = 1920;
        Console.SetOut(m_output);
        Example.Start(m_dataPath);
    }

    public void Dispose()
    {
        Console.SetOut(m_console);
        // The recursive delete also removes the saved choices and the share image.
        Directory.Delete(m_dataPath, true);
    }

    /// <summary>
    /// Each command also runs the clock for at least 3 seconds. Execute's results are ignored, and
    /// the screen after the last command is returned.
    /// </summary>
    static string Run(params string[] commands)
    {
        foreach (var command in commands)
        {
            Example.Execute(command);
        }
        return Example.Draw();
    }

    static Cell At(int x, int y)
    {
        return Map.instance.cells[x, y];
    }

    string Output
    {
        get { return m_output.ToString(); }
    }

    [Fact]
    public void MenuCyclesTheChoicesAndKeepsThemForTheNextLaunch()
    {
        Assert.Contains("Size: Small\nOpponent: 2 Players", Example.Draw());
        Assert.Contains("Size: Medium", Run("size"));
        Assert.Contains("Size: Large", Run("size"));
        Assert.Contains("Size: Small", Run("size"));
        Assert.Contains("Opponent: Easy AI", Run("opponent"));
        Assert.Contains("Opponent: Medium AI", Run("opponent"));
        Assert.Contains("Opponent: Hard AI", Run("opponent"));
        Assert.Contains("Opponent: 2 Players", Run("opponent"));
        // After the full cycles, one more press each leaves Medium and Easy AI saved.
        Run("size", "opponent");
        // The statics are reset before relaunching, so the Medium and Easy AI shown next can only
        // come from the saved file.
        GameMode.Size = Size.Small;
        GameMode.Opponent = Opponent.Player;
        Example.Start(m_dataPath);
        Assert.Contains("Size: Medium\nOpponent: Easy AI", Example.Draw());
    }

    [Fact]
    public void PlayAndHomeChangeTheSceneWithTheButtonSound()
    {
        Assert.StartsWith("Game\n", Run("play"));
        Assert.StartsWith("MainMenu\n", Run("home"));
        // Play, the first game's tutorial, and Home.
        Assert.Equal(3, Output.Split("Sound Button").Length - 1);
    }

    [Fact]
    public void BoardSizeFollowsTheSettingWithTheSidesInOppositeCorners()
    {
        // The default board is 7 wide, with red top-left and blue bottom-right.
        Assert.Contains("Game\nR......\n", Run("play"));
        Assert.Contains("\n......B\nPlayer 1's turn", Example.Draw());
        Run("home", "size", "play");
        Assert.Equal(7, Map.instance.cells.GetLength(1));
        Run("home", "size", "play");
        // Large gives 9 by 9, so blue's corner is (8, 8).
        Assert.Equal(9, Map.instance.cells.GetLength(0));
        Assert.Equal(9, Map.instance.cells.GetLength(1));
        Assert.Equal(0, At(0, 0).owner);
        Assert.Equal(1, At(8, 8).owner);
    }

    [Fact]
    public void CellSizeFollowsTheRectWidthInPortraitAndHeightInLandscape()
    {
        Run("play");
        // Portrait uses the width: 630 / 7 = 90.
        Map.instance.GetComponent<RectTransform>().rect = new Rect(0, 0, 630, 700);
        // "wait 0" still runs 3 seconds of Update, which recomputes the cell size.
        Run("wait 0");
        Assert.Equal(new Vector2(90, 90), Map.instance.GetComponent<GridLayoutGroup>().cellSize);
        Screen.width = 1920;
        Screen.height = 1080;
        Run("wait 0");
        // In landscape the height is used: 700 / 7 = 100.
        Assert.Equal(new Vector2(100, 100), Map.instance.GetComponent<GridLayoutGroup>().cellSize);
    }

    [Fact]
    public void MovesCopyOrJumpAndTakeTheNeighbours()
    {
        Run("play", "close");
        // Tapping an own cell selects it, shown as 'r'. The 8 empty cells within 2 steps are
        // marked '+'.
        Assert.Contains("Game\nr++....\n+++....\n+++....\n.......\n", Run("tap 0 0"));
        // A tap outside the marks leaves neither a selection nor marks.
        Assert.Contains("Game\nR......\n.......\n.......\n.......\n", Run("tap 5 5"));
        // Moving one step copies, so (0,0) stays red, and the turn passes.
        Assert.Contains("Game\nR......\n.R.....\n", Run("tap 0 0", "tap 1 1"));
        Assert.Contains("Player 2's turn", Example.Draw());
        // Blue copies (6,6) to (5,5). Red jumps (1,1) to (3,3), emptying (1,1). Blue then copies
        // (5,5) to (4,4), which turns the red cell at (3,3) blue.
        Run("tap 6 6", "tap 5 5", "tap 1 1", "tap 3 3", "tap 5 5", "tap 4 4");
        Assert.Contains("Game\nR......\n.......\n.......\n...B...\n....B..\n.....B.\n......B\nPlayer 1's turn", Example.Draw());
        // Each side's moves have their own sound, in turn order.
        Assert.Contains("Sound Player1Move\nSound Player2Move\nSound Player1Move\nSound Player2Move\n", Output);
    }

    [Fact]
    public void TheAIAnswersWithTwoTapsOneSecondApartAndIgnoresTapsOnItsTurn()
    {
        Run("opponent", "play", "close");
        // Direct clicks skip Execute's 3 seconds, so the AI's timing can be measured. The tap on
        // (6,6) comes during the AI's turn.
        At(0, 0).OnClick();
        At(1, 1).OnClick();
        At(6, 6).OnClick();
        var board = Example.Draw();
        var owners = Map.instance.cells.Cast<Cell>().Select(cell => cell.owner).ToList();
        Assert.Contains("AI's turn", board);
        Assert.DoesNotContain("b", board);
        // After 1.5 seconds the AI has selected a blue cell but not moved yet.
        Engine.Run(1.5);
        Assert.Contains("b", Example.Draw());
        Assert.DoesNotContain("Player2Move", Output);
        // By 2.5 seconds it has moved, played its sound and handed the turn back.
        Engine.Run(1);
        Assert.NotEqual(owners, Map.instance.cells.Cast<Cell>().Select(cell => cell.owner));
        Assert.Contains("Player 1's turn", Example.Draw());
        Assert.Contains("Sound Player2Move", Output);
        // Blue with no empty cell within 2 passes, and the turn comes back.
        foreach (var cell in Map.instance.cells)
        {
            // int.MaxValue marks an empty cell. Every cell with a coordinate of 4 or more is red,
            // so blue at (6,6) has no empty cell within reach.
            cell.owner = Math.Max(cell.Location.x, cell.Location.y) >= 4 ? 0 : int.MaxValue;
        }
        At(6, 6).owner = 1;
        At(0, 4).OnClick();
        At(0, 3).OnClick();
        Assert.Contains("AI's turn", Example.Draw());
        // The turn comes back within the 3 seconds of "wait 0".
        Assert.Contains("Player 1's turn", Run("wait 0"));
    }

    [Fact]
    public void GameEndsWhenASideHasNoCells()
    {
        // Red jumps to (2,2) and blue jumps to (4,4). Red then copies to (3,3), taking (4,4), so
        // red holds 3 cells and blue none.
        Run("play", "close", "tap 0 0", "tap 2 2", "tap 6 6", "tap 4 4", "tap 2 2", "tap 3 3");
        Assert.EndsWith("\n3 - 0 Player 1 Wins\n", Example.Draw());
        Assert.All(Map.instance.cells.Cast<Cell>(), cell => Assert.False(cell.GetComponent<Button>().interactable));
        Assert.Contains("Achievement YOUR_ACHIEVEMENT_ID_WIN_TWO_PLAYERS 100%", Output);
        // The win sound plays only in games against the AI.
        Assert.DoesNotContain("Sound Win", Output);
    }

    [Theory]
    [InlineData(1, 0, 0, 1, 0, "6 - 43 Player 2 Wins", "Sound Lose\nAchievement YOUR_ACHIEVEMENT_ID_LOSE_TO_EASY_AI")]
    [InlineData(0, 4, 4, 5, 5, "49 - 0 Player 1 Wins", "Sound Win\nAchievement YOUR_ACHIEVEMENT_ID_BEAT_EASY_AI")]
    public void AFullBoardGoesToTheSideWithMoreCellsWithTheWinOrLoseSound(int owner, int redX, int redY, int emptyX, int emptyY, string result, string report)
    {
        Run("opponent", "play", "close");
        foreach (var cell in Map.instance.cells)
        {
            cell.owner = owner;
        }
        At(redX, redY).owner = 0;
        At(emptyX, emptyY).owner = int.MaxValue;
        // Filling the last empty cell ends the game.
        Assert.EndsWith("\n" + result + "\n", Run("tap " + redX + " " + redY, "tap " + emptyX + " " + emptyY));
        Assert.Contains(report + " 100%", Output);
    }

    [Fact]
    public void PauseIgnoresTapsAndHoldsTheAI()
    {
        Run("opponent", "play", "close");
        // Pausing runs first, so the tap finds the board blocked and nothing is selected.
        Assert.Contains("Paused", Run("pause", "tap 0 0"));
        Assert.DoesNotContain("\nr", Example.Draw());
        Run("resume");
        At(0, 0).OnClick();
        At(1, 1).OnClick();
        // The pause comes before the AI moves, and 11 seconds pass with no move.
        Assert.Contains("AI's turn", Run("pause", "wait 5"));
        Assert.DoesNotContain("Player2Move", Output);
        // After resume, the AI finishes within the 3 seconds.
        Assert.Contains("Player 1's turn", Run("resume"));
        Assert.Contains("Sound Player2Move", Output);
    }

    [Fact]
    public void TutorialShowsAtTheFirstGameOnlyAndClosingItFromPauseKeepsThePause()
    {
        // The tutorial opens on the first game and blocks taps until closed.
        Assert.Contains("Tutorial", Run("play", "tap 0 0"));
        Assert.DoesNotContain("\nr", Example.Draw());
        Assert.DoesNotContain("Tutorial", Run("close", "tap 0 0"));
        Assert.Contains("\nr++", Example.Draw());
        Assert.DoesNotContain("Tutorial", Run("home", "play"));
        // The tutorial can be opened again from the pause panel; closing it leaves the game paused
        // and taps still blocked.
        Assert.Contains("Tutorial", Run("pause", "tutorial"));
        var screen = Run("close", "tap 0 0");
        Assert.EndsWith("\nPaused\n", screen);
        Assert.DoesNotContain("\nr", screen);
    }

    [Fact]
    public void BackGoesHomeFromTheGameAndQuitsFromTheMenu()
    {
        Run("play");
        // True while the game goes on; back in the Game scene goes home.
        Assert.True(Example.Execute("back"));
        Assert.StartsWith("MainMenu\n", Example.Draw());
        Assert.False(Example.Execute("back"));
        Assert.Contains("Application quits", Output);
    }

    [Fact]
    public void SoundsPlayForButtonsAndMoves()
    {
        Run("opponent", "play", "close", "tap 0 0", "tap 1 1");
        // The button sound comes somewhere before the two move sounds, which follow each other
        // directly.
        Assert.Matches("^(.*\n)*Sound Button\n(.*\n)*Sound Player1Move\nSound Player2Move\n", Output);
    }

    [Fact]
    public void BannerLoadsAtStartIsHiddenWhereSetAndGoesWithItsScene()
    {
        Run("play", "ads show", "ads hide");
        var banner = string.Join("\n", Output.Split('\n').Where(line => line.StartsWith("Banner YOUR_AD_UNIT_ID ")));
        // The menu's banner is created, loaded and then destroyed with its scene. The Game scene's
        // banner loads and starts hidden, then the commands show and hide it.
        Assert.EndsWith(string.Join("\n", new[] { "created, 320x50 at Bottom", "loaded a test ad for SIMULATOR", "destroyed",
            "created, 320x50 at Bottom", "loaded a test ad for SIMULATOR", "hidden", "shown", "hidden" }.Select(line => "Banner YOUR_AD_UNIT_ID " + line)), banner);
    }

    [Fact]
    public void RateOpensTheStoreListing()
    {
        Run("rate");
        // The button sound comes first, then the store page opens.
        Assert.Contains("Sound Button\nOpens https://play.google.com/store/apps/details?id=", Output);
    }

    [Fact]
    public void ShareWritesThePngAndStartsTheShareIntent()
    {
        Run("share");
        var file = Path.Combine(m_dataPath, "MyImage.png");
        // These are the first four bytes of the PNG signature.
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(file).Take(4));
        Assert.Contains("putExtra(EXTRA_STREAM, android.net.Uri.parse(file://" + file + "))", Output);
        Assert.Contains("Java: com.unity3d.player.UnityPlayer.currentActivity.startActivity(android.content.Intent)", Output);
    }

    [Fact]
    public void BoardChildrenCopyOrJumpAndTakeTheNeighbours()
    {
        // 1 and -1 are the two sides, and 0 is empty.
        var cells = new int[7, 7];
        cells[0, 0] = 1;
        cells[3, 0] = -1;
        var children = new Board(cells).GetChildren(1).ToList();
        // From (0,0), 8 empty cells lie within 2 steps; (3,0) is out of reach.
        Assert.Equal(8, children.Count);
        var jump = children.Single(move => move.To == new Vector2(2, 0)).Board.Cells;
        // The jump empties (0,0) and turns the neighbour at (3,0).
        Assert.Equal(new[] { 0, 0, 1, 1 }, new[] { jump[0, 0], jump[1, 0], jump[2, 0], jump[3, 0] });
        var copy = children.Single(move => move.To == new Vector2(1, 1)).Board.Cells;
        // The copy keeps (0,0), and (3,0) is not next to (1,1), so it stays -1.
        Assert.Equal(new[] { 1, 1, -1 }, new[] { copy[0, 0], copy[1, 1], copy[3, 0] });
    }

    [Fact]
    public void RandomTopGivesALegalMoveForTheSideToMoveOrNull()
    {
        var cells = new int[7, 7];
        cells[0, 0] = 1;
        cells[6, 6] = -1;
        var move = new ABPruning(3, 2).RandomTop(cells);
        // The move comes from the -1 side's only cell, to an empty cell 1 or 2 steps away.
        Assert.Equal(new Vector2(6, 6), move.From);
        Assert.Equal(0, cells[(int)move.To.x, (int)move.To.y]);
        Assert.InRange(Math.Max(Math.Abs(move.To.x - 6), Math.Abs(move.To.y - 6)), 1, 2);
        cells[6, 6] = 0;
        // With no -1 cell left, there is no move.
        Assert.Null(new ABPruning(3, 2).RandomTop(cells));
    }

    [Fact]
    public void RandomTopLooksAtTheOtherSidesAnswer()
    {
        var cells = new int[5, 5];
        cells[0, 0] = -1;
        cells[3, 4] = 1;
        var move = new ABPruning(1, 1).RandomTop(cells);
        // No reply by side 1 may leave side -1 without cells.
        Assert.DoesNotContain(move.Board.GetChildren(1), answer => !answer.Board.Cells.Cast<int>().Contains(-1));
        // More moves than it keeps: the first, a jump within red's reach, looks good alone, but red takes it back.
        cells = new int[5, 5];
        cells[0, 0] = 1;
        cells[0, 4] = -1;
        cells[1, 4] = -1;
        move = new ABPruning(1, 1).RandomTop(cells);
        Assert.All(move.Board.GetChildren(1), answer => Assert.True(answer.Board.Score < 0));
    }

    [Fact]
    public void PoolGivesBackReturnedArraysAndClonesTheCells()
    {
        var array = Pool.Get(5);
        Pool.Return(array);
        // A returned array of the same size is handed out again.
        Assert.Same(array, Pool.Get(5));
        array[1, 2] = 3;
        var clone = Pool.GetClone(array);
        Assert.NotSame(array, clone);
        // The clone is a new array with equal contents.
        Assert.Equal(array, clone);
    }
}
