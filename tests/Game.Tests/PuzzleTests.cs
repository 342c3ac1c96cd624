/*
 * Drives the puzzle scene through the test host and then exercises the grid rules directly on a
 * paused, emptied board. The small helpers share the single live Grid: Board resets it, Put and
 * Piece place landed items and the falling piece, and At, Cells, Types and Landed read it back as
 * numbers or strings so assertions stay short. The first group taps real buttons, swipes and waits
 * on engine time. The second group calls the gesture methods, CheckGrid, MoveDownGridCellItems and
 * the save and load calls one step at a time, so each rule is seen in isolation.
 */
using System.Linq;
using UnityEngine;
using DraraDor;
using LibXML;
using TetrisColor;
using Xunit;
using T = TetrisColor.CellItem.CELL_TYPE;

/// <summary>
/// The puzzle through scene 3 "Game", then the rules Grid and ControlButtons rest on.
/// The grid is 10 x 20 cells of 0.4 units; on the 480x800 screen cell (r, c) is at pixel
/// (32 + 32c, 704 - 32r). Level 8 steps every 0.675 s and starts with its layout from the level
/// file (obstacles at 180, 189, 190, 199, colours at 191, 198).
/// </summary>
public class PuzzleTests
{
    static Grid G { get { return Grid.instance; } }

    /// <summary>
    /// Starts scene 3 on group 1 at the given level, with one group of 23 levels stored before the
    /// load.
    /// </summary>
    static void Level(int level) { TestHost.Start(3, 1, level, 23); }

    /// <summary>Level 8 with an empty, paused board: the rules are checked by hand.</summary>
    static void Board()
    {
        Level(8);
        // Clearing and pausing after the level has loaded removes the level-file layout and stops
        // the fall timer, so later Put and Piece calls alone decide what the rules see.
        G.ClearGrid();
        G.state = Grid.STATE.Paused;
    }

    /// <summary>A landed item at (r, c), already standing on its cell.</summary>
    static CellItem Put(T type, int r, int c)
    {
        CellItem ci = G.InstantiateCellItem(type);
        // The index is row-major over the column count, so with 10 columns (19, 3) becomes 193.
        ci.gridIndex = r * G.cols + c;
        // Placing the transform exactly on its cell matters:
        // ItemsMatchOnlyOnceTheyStandOnTheirCell shows that items not yet on their cell are
        // skipped by CheckGrid.
        ci.transform.position = G.cells[ci.gridIndex];
        G.cellItems.Add(ci);
        return ci;
    }

    /// <summary>A falling piece of three items at the given cells.</summary>
    static void Piece(int r, int c, int dr, int dc)
    {
        for (int i = 0; i < 3; i++)
        {
            // Slot i gets cell type i + 1, so the piece reads "1,2,3" in index order before any
            // recolouring.
            G.currentCellItems[i] = G.InstantiateCellItem((T) (i + 1));
            // Item i sits i steps along (dr, dc) from (r, c); for example Piece(5, 4, 0, 1) gives
            // 54, 55, 56 and Piece(4, 0, 1, 0) gives 40, 50, 60.
            G.currentCellItems[i].gridIndex = (r + dr * i) * G.cols + c + dc * i;
        }
    }

    /// <summary>
    /// One frame runs first so the placed items are processed before the grid is checked.
    /// </summary>
    static void Check() { Engine.Frame(); G.CheckGrid(); }
    /// <summary>
    /// An empty cell reads as 0, so sums like At(19, 2) + At(19, 3) == 0 mean both cells were
    /// cleared.
    /// </summary>
    static int At(int r, int c) { CellItem ci = G.GetCellItemByIndex(r * G.cols + c); return ci == null ? 0 : (int) ci.cellType; }
    static int[] Cells() { return G.currentCellItems.Where(c => c != null).Select(c => c.gridIndex).OrderBy(i => i).ToArray(); }
    /// <summary>
    /// Cell types are joined in grid-index order, so single-digit types sit at string positions 0,
    /// 2 and 4.
    /// </summary>
    static string Types() { return string.Join(",", G.currentCellItems.Where(c => c != null).OrderBy(c => c.gridIndex).Select(c => (int) c.cellType)); }
    /// <summary>
    /// Entries are sorted as strings so the result does not depend on the order of the list.
    /// </summary>
    static string Landed() { return string.Join(":", G.cellItems.Select(c => (int) c.cellType + "_" + c.gridIndex).OrderBy(s => s)); }
    /// <summary>
    /// Maps a cell to its screen pixel: Cell(5, 5) gives (192, 544), and a smaller row gives a
    /// larger y.
    /// </summary>
    static Vector2 Cell(int r, int c) { return new Vector2(32 + 32 * c, 704 - 32 * r); }

    // ---- the jobs ----

    [Fact]
    public void ALevelStartsWithItsLayoutAndThePieceFalls()
    {
        Level(8);
        Assert.Equal(1600, G.targetScore);
        Assert.Equal(new[] { 4, 5, 6 }, Cells());
        Assert.Equal(6, G.cellItems.Count);
        Assert.Equal(14, At(18, 0));
        Assert.Equal(2, At(19, 8));
        Assert.All(G.nextCellItems, n => Assert.Equal(-1, n.gridIndex));
        // With a 0.675 s step, 2.1 s holds three steps, so the piece moves from row 0 to row 3
        // (indices 34, 35, 36).
        Engine.Wait(2.1f);
        Assert.Equal(new[] { 34, 35, 36 }, Cells());
        Assert.True(TestHost.Drew("Level: 8") && TestHost.Drew("Next") && TestHost.Drew("Score: 0\nTask: 1600"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ButtonsMoveRotateRecolourAndDropThePiece()
    {
        // Two lefts move the piece from 4–6 to 2–4, and a right moves it back to 3–5.
        Level(8);
        TestHost.Tap("Button Left");
        TestHost.Tap("Button Left");
        Assert.Equal(new[] { 2, 3, 4 }, Cells());
        TestHost.Tap("Button Right");
        Assert.Equal(new[] { 3, 4, 5 }, Cells());
        TestHost.Tap("Button Rotate");
        Assert.Equal(new[] { 3, 4, 5 }, Cells()); // no row above the top row
        // A single 0.675 s step lowers the piece to 13–15, so the rotation now has a free row
        // above it and turns around the middle cell 14.
        Engine.Wait(0.7f);
        TestHost.Tap("Button Rotate");
        Assert.Equal(new[] { 4, 14, 24 }, Cells());
        string types = Types();
        TestHost.Tap("Button Change Color");
        Assert.Equal(new[] { 4, 14, 24 }, Cells());
        // Recolouring moves each type back one slot: from "a,b,c" the result is "b,c,a".
        Assert.Equal(types[2] + "," + types[4] + "," + types[0], Types());
        TestHost.Tap("Button Down");
        // The drop goes straight down until the lowest item reaches row 19.
        Assert.Equal(new[] { 174, 184, 194 }, Cells());
    }

    [Fact]
    public void SwipesAndTapsInsideTheGridPlayTheGestures()
    {
        Level(8);
        // After one step the piece is at 14–16. The upward swipe that follows turns it into the
        // column 5–15–25 around 15.
        Engine.Wait(0.7f);
        Engine.Swipe(Cell(5, 5), Cell(3, 5));
        Engine.Frames(7);
        Assert.Equal(new[] { 5, 15, 25 }, Cells());
        string types = Types();
        Engine.Tap(Cell(8, 2));
        Engine.Frames(3);
        Assert.NotEqual(types, Types());
        // A leftward swipe of three cells moves the column from column 5 to column 2. The downward
        // swipe that follows covers ten rows, so the piece moves down by ten rows.
        Engine.Swipe(Cell(8, 6), Cell(8, 3));
        Engine.Frames(7);
        Assert.Equal(new[] { 2, 12, 22 }, Cells());
        Engine.Swipe(Cell(2, 6), Cell(12, 6));
        Engine.Frames(7);
        Assert.Equal(new[] { 102, 112, 122 }, Cells());
    }

    [Fact]
    public void ALineOfTheDroppedPieceClearsAndScores()
    {
        Level(8);
        // The lowest-index item lands at 194 once dropped, so it joins the two placed items at 192
        // and 193 in a three-item line worth 3 × 25 = 75.
        T first = G.currentCellItems.OrderBy(c => c.gridIndex).First().cellType;
        Put(first, 19, 2);
        Put(first, 19, 3);
        TestHost.Tap("Button Down");
        Engine.Wait(1.5f);
        Assert.True(G.score >= 75);
        Assert.Equal(0, At(19, 2) + At(19, 3));
        Engine.Wait(1f);
        Assert.True(TestHost.Drew("Score: " + G.score + "\nTask: 1600"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void PauseHoldsThePieceRestartStartsAfreshHomeSavesAndLeaves()
    {
        Level(8);
        // The first tap pauses and the second resumes. While paused, neither time nor a move
        // button changes the piece.
        TestHost.Tap("Button Pause");
        int[] held = Cells();
        Engine.Wait(2f);
        Assert.Equal(Grid.STATE.Paused, G.state);
        Assert.Equal(held, Cells());
        TestHost.Tap("Button Left"); // no moves while paused
        Assert.Equal(held, Cells());
        TestHost.Tap("Button Pause");
        Engine.Wait(1.4f);
        Assert.True(Cells()[0] > held[0]);

        Put(T.Red, 10, 0);
        Grid old = G;
        TestHost.Tap("Button Restart Level");
        // Unity's overloaded == treats a destroyed object as null, so this shows that the old Grid
        // was destroyed and a new one was created; the 6 items are the level layout again without
        // the extra red.
        Assert.True(old == null && G != null);
        Assert.Equal(6, G.cellItems.Count);

        TestHost.Tap("Button Home");
        Engine.Frames(2);
        Assert.Equal(2, Application.loadedLevel);
        Assert.True(CylaLia.PlayerPrefs.GetBool("ReturnedFromGame", false));
        // The saved board is checked for the layout obstacle at 180 in its type_index_… form.
        Assert.Contains("14_180_0_0", PlayerPrefs.GetString("TetrisColor.Grid.cellItems", ""));
    }

    [Fact]
    public void TheEntryPagesResumeButtonBringsTheSavedBoardBack()
    {
        Level(8);
        TestHost.Tap("Button Down");
        Engine.Wait(1.5f);
        TestHost.Tap("Button Right");
        // The board and piece are captured after a drop and a move, so the resume must restore a
        // changed state rather than the level layout.
        string landed = Landed(), types = Types();
        int[] piece = Cells();
        TestHost.Tap("Button Home");
        Engine.LoadScene("1");
        Engine.Frames(3);
        TestHost.Tap("BUTTON_RESUME");
        Engine.Frames(3);
        Assert.Equal(3, Application.loadedLevel);
        // The resume flag is cleared once the saved board has been loaded.
        Assert.Equal(0, PlayerPrefs.GetInt("RESUME_ENABLED", 0));
        Assert.Equal(landed, Landed());
        Assert.Equal(piece, Cells());
        Assert.Equal(types, Types());
    }

    [Fact]
    public void ABlockedSpawnFailsTheLevelAndNextReplaysIt()
    {
        Level(8);
        // Obstacles on row 1 under the spawn cells 4–6 keep the new piece from moving; after 2 s
        // this ends the level as failed.
        foreach (int c in new[] { 4, 5, 6 }) Put(T.Obstacle, 1, c);
        Engine.Wait(2f);
        Assert.Equal(Grid.STATE.GameOver, G.state);
        Assert.True(TestHost.Drew("Label", "Level Failed"));
        Assert.Equal(5, PlayerPrefs.GetInt("LastLevelPlayed", 0));
        TestHost.Tap("Next Button");
        Engine.Wait(1f);
        Assert.Null(LevelCompleted.instance);
        // Next reloads the same level 8 with its six-item layout and the grid running.
        Assert.Equal(8, G.level);
        Assert.Equal(Grid.STATE.Running, G.state);
        Assert.Equal(6, G.cellItems.Count);
    }

    [Fact]
    public void AScorePastTenTimesTheTargetCompletesTheLevelAndNextGoesOn()
    {
        Level(8);
        // With the score already at ten times the target (16000), clearing the red line at 193–195
        // completes the level.
        G.score = 10 * G.targetScore;
        Put(T.Red, 19, 3);
        Put(T.Red, 19, 4);
        Put(T.Red, 19, 5);
        Engine.Wait(1f);
        Assert.Equal(Grid.STATE.GameOver, G.state);
        Assert.Empty(G.cellItems);
        Assert.True(TestHost.Drew("Label", "Level Completed"));
        // the level's saved layout stays for a resume
        Assert.Equal(0, PlayerPrefs.GetInt("TetrisColor.Grid.state", -1));
        // The saved layout equals the level string itself, not the board that was just cleared.
        Assert.Equal(GameStateData.instance.GetLevelString(8), PlayerPrefs.GetString("TetrisColor.Grid.cellItems", ""));
        Engine.Wait(3f);
        TestHost.Tap("Next Button");
        Engine.Wait(1f);
        Assert.Equal(9, G.level);
        Assert.Equal(0, G.score);
        // Level 9 starts with score 0 and its own layout, which includes an obstacle at 153.
        Assert.Contains(G.cellItems, c => c.gridIndex == 153 && c.cellType == T.Obstacle);
    }

    [Fact]
    public void TheFirstTutorialRunsItsHandStepsAndHandsControlBack()
    {
        Level(1);
        // During the first tutorial the pause button is hidden and a tap in the grid does not
        // recolour the piece. After about 58 s the tutorial flag is off and the buttons are shown.
        Assert.True(Grid.isTutorialGoing);
        Assert.False(ControlButtons.instance.buttonPause.renderer.enabled);
        Engine.Wait(3f);
        Assert.True(ControlButtons.instance.buttonRotate.renderer.enabled);
        Assert.Contains("Swipe up to rotate", ScoreFlash.Messages);
        string types = Types();
        Engine.Tap(Cell(10, 8)); // the player has no control yet
        Engine.Frames(3);
        Assert.Equal(types, Types());
        Engine.Wait(55f);
        Assert.False(Grid.isTutorialGoing);
        Assert.True(ControlButtons.instance.buttonPause.renderer.enabled && ControlButtons.instance.buttonDown.renderer.enabled);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ASpecialsTutorialShowsItsPictureOverTheGrid()
    {
        Level(2);
        // Level 2 opens paused, with the brick picture shown in place of the grid camera. After
        // about 7 s it runs, and the pieces are all type 9.
        Assert.Equal(Grid.STATE.Paused, G.state);
        Assert.True(HowToShowImage.instance.renderer.enabled);
        Assert.Equal("Brick_1", HowToShowImage.instance.renderer.material.mainTexture.name);
        Assert.Null(GameObject.Find("Grid Cells Camera"));
        Engine.Wait(7.1f);
        Assert.Equal(Grid.STATE.Running, G.state);
        Assert.False(HowToShowImage.instance.renderer.enabled);
        Engine.Wait(3f);
        Assert.Equal("9,9,9", Types());
    }

    // ---- the rules ----

    [Fact]
    public void RotationTurnsRowAndColumnAroundTheMiddleIntoFreeCellsOnly()
    {
        Board();
        // Rotation turns the row 54–56 around 55 into the column 45–55–65 and back. The item in
        // slot 0 takes the top cell.
        Piece(5, 4, 0, 1);
        ControlButtons.instance.GestureUp();
        Assert.Equal(new[] { 45, 55, 65 }, Cells());
        Assert.Equal(45, G.currentCellItems[0].gridIndex);
        ControlButtons.instance.GestureUp();
        Assert.Equal(new[] { 54, 55, 56 }, Cells());
        // A landed item at 65 blocks the turn from the row back to a column, so the row stays.
        Put(T.Red, 6, 5);
        ControlButtons.instance.GestureUp();
        Assert.Equal(new[] { 54, 55, 56 }, Cells());

        Board();
        // Turning the column 40–50–60 into a row would need column −1, so it stays a column.
        Piece(4, 0, 1, 0); // a column at the left wall cannot turn
        ControlButtons.instance.GestureUp();
        Assert.Equal(new[] { 40, 50, 60 }, Cells());
    }

    [Fact]
    public void MovesStopAtWallsAndLandedItems()
    {
        Board();
        Piece(5, 4, 0, 1);
        // An oversized distance moves the piece only as far as the wall. A distance of three cell
        // widths moves it exactly three cells.
        ControlButtons.instance.GestureLeft(100f);
        Assert.Equal(new[] { 50, 51, 52 }, Cells());
        ControlButtons.instance.GestureRight(3 * G.cellWidth);
        Assert.Equal(new[] { 53, 54, 55 }, Cells());
        // The red at 57 stops the piece at 54–56, and the red at 124 stops the downward move one
        // row above, at 114–116.
        Put(T.Red, 5, 7);
        ControlButtons.instance.GestureRight(100f);
        Assert.Equal(new[] { 54, 55, 56 }, Cells());
        Put(T.Red, 12, 4);
        ControlButtons.instance.GestureDown(100f);
        Assert.Equal(new[] { 114, 115, 116 }, Cells());
        ControlButtons.instance.GestureClick();
        // A click recolours from "1,2,3" to "2,3,1".
        Assert.Equal("2,3,1", Types());
    }

    [Fact]
    public void LinesOfThreeEqualColoursClearInFourDirectionsOnly()
    {
        Board();
        // Lines clear from 13 items: a row of 3, a column of 4, a falling diagonal of 3 and a
        // rising diagonal of 3, which gives 325. Of the 21 placed items, 8 remain: the pair, the
        // three reds split across rows 6 and 7, and the three obstacles.
        foreach (int c in new[] { 0, 1, 2 }) Put(T.Blue, 19, c);
        foreach (int r in new[] { 16, 17, 18, 19 }) Put(T.Green, r, 9);
        foreach (int i in new[] { 0, 1, 2 }) Put(T.Lblue, 14 + i, 4 + i);
        foreach (int i in new[] { 0, 1, 2 }) Put(T.Magenta, 12 - i, 5 + i);
        Put(T.Orange, 5, 0); Put(T.Orange, 5, 1);                          // a pair
        Put(T.Red, 6, 8); Put(T.Red, 6, 9); Put(T.Red, 7, 0);             // not across rows
        foreach (int c in new[] { 0, 1, 2 }) Put(T.Obstacle, 3, c);        // no specials
        Check();
        Assert.Equal(13 * 25, G.score);
        Assert.Equal(8, G.cellItems.Count);
        Assert.Equal(5, At(5, 1));
        Assert.Equal(6, At(7, 0));
    }

    [Fact]
    public void ItemsMatchOnlyOnceTheyStandOnTheirCell()
    {
        Board();
        foreach (int c in new[] { 3, 4, 5 })
        {
            CellItem ci = Put(T.Yellow, 19, c);
            // Each item is moved to a preview point away from its cell, so the first CheckGrid
            // ignores the line. Only after delayMovement have the items returned to their cells,
            // and the line of three then scores 75.
            ci.transform.position = G.nextCellItemPoints[1].position;
        }
        Check();
        Assert.Equal(0, G.score);
        Engine.Wait(G.delayMovement);
        G.CheckGrid();
        Assert.Equal(75, G.score);
    }

    [Fact]
    public void TntClearsItsNeighboursButObstaclesAndTheOtherRowsEnd()
    {
        Board();
        // The TNT at 100 clears itself and its four straight neighbours 90, 91, 101 and 110, for
        // 125 points. The obstacle at 111 and the item at 99 remain; 99 is index-adjacent to 100
        // but sits on the row above.
        Put(T.Tnt, 10, 0);
        Put(T.Blue, 9, 0); Put(T.Green, 9, 1); Put(T.Red, 10, 1); Put(T.Yellow, 11, 0);
        Put(T.Obstacle, 11, 1);
        Put(T.Orange, 9, 9);                                     // index 99, left of 100 but a row up
        Check();
        Assert.Equal(5 * 25, G.score);
        Assert.Equal(new[] { 14, 5 }, new[] { At(11, 1), At(9, 9) });
    }

    [Fact]
    public void TntTimerCountsDownOnTheBoardWhileRunningThenExplodes()
    {
        Board();
        // A timer starts at 5 and does not count while paused. After 4 s of running it reads
        // between 0.51 and 1.1 and is still type 10. After 1.5 s more it has exploded, clearing
        // itself and the red next to it.
        CellItem timer = Put(T.TntTimer, 19, 5);
        Put(T.Red, 19, 4);
        Assert.Equal(5f, timer.timer);
        Engine.Wait(2f);
        Assert.Equal(5f, timer.timer);                           // paused
        G.state = Grid.STATE.Running;
        Engine.Wait(4f);
        Assert.Equal(10, At(19, 5));
        Assert.InRange(timer.timer, 0.51f, 1.1f);
        Engine.Wait(1.5f);
        Assert.Equal(0, At(19, 5) + At(19, 4));
    }

    [Fact]
    public void BricksTakeTheItemsBelowThemOnePerBrick()
    {
        Board();
        // Bricks at 95 and 105 take the blue at 115 and the green at 125, which is 4 × 25 = 100
        // points. The red at 135 remains because there is one taken item per brick.
        Put(T.Brick, 9, 5); Put(T.Brick, 10, 5);
        Put(T.Blue, 11, 5); Put(T.Green, 12, 5); Put(T.Red, 13, 5);
        Check();
        Assert.Equal(100, G.score);
        Assert.Equal(6, At(13, 5));
    }

    [Fact]
    public void ElectricIceAndRandomColourActOnTheirPatterns()
    {
        Board();
        // Electric at 105 clears the items at 85, 107, 116 and 94 plus itself, which is 125
        // points. The adjacent items at 95 and 106 remain.
        Put(T.Electric, 10, 5);
        Put(T.Blue, 8, 5); Put(T.Green, 10, 7); Put(T.Lblue, 11, 6); Put(T.Magenta, 9, 4);
        Put(T.Orange, 9, 5); Put(T.Red, 10, 6);                 // straight neighbours stay
        Check();
        Assert.Equal(5 * 25, G.score);
        Assert.Equal(new[] { 5, 6 }, new[] { At(9, 5), At(10, 6) });

        Board();
        // Ice at 105 clears 85, 125, 103 and 106 plus itself, which is 125 points. It takes 103
        // even though the obstacle at 104 lies between them, and the yellow at 96 remains.
        Put(T.Ice, 10, 5);
        Put(T.Blue, 8, 5); Put(T.Green, 12, 5); Put(T.Lblue, 10, 3); Put(T.Red, 10, 6);
        Put(T.Obstacle, 10, 4); Put(T.Yellow, 9, 6);
        Check();
        Assert.Equal(5 * 25, G.score);
        Assert.Equal(new[] { 14, 7 }, new[] { At(10, 4), At(9, 6) });

        Board();
        // The random colour at 195 scores 25 for itself. Its neighbour TNT timer is destroyed and
        // a plain colour (1–7) stands at 196, while the obstacle at 194 stays.
        Put(T.RandomColor, 19, 5);
        Put(T.Obstacle, 19, 4);
        CellItem old = Put(T.TntTimer, 19, 6);
        Check();
        Assert.Equal(25, G.score);
        Assert.True(old == null);
        Assert.InRange(At(19, 6), 1, 7);
        Assert.Equal(new[] { 14, 0 }, new[] { At(19, 4), At(19, 5) });
    }

    [Fact]
    public void GravityDropsStacksARowPerStepAndKeepsObstacles()
    {
        Board();
        // One gravity step leaves the obstacle at 105, the blue standing on it and the yellow on
        // the floor in place. It lowers the green and red stack from 43 and 53 to 53 and 63.
        Put(T.Obstacle, 10, 5); Put(T.Blue, 9, 5);
        Put(T.Green, 4, 3); Put(T.Red, 5, 3);
        Put(T.Yellow, 19, 0);
        Assert.True(G.MoveDownGridCellItems());
        Assert.Equal(new[] { 14, 1, 2, 6, 7 }, new[] { At(10, 5), At(9, 5), At(5, 3), At(6, 3), At(19, 0) });
    }

    [Fact]
    public void TheResumeSaveHoldsBoardPieceAndPreviewAndLoadsBack()
    {
        Board();
        Put(T.TntTimer, 19, 5).timer = 2.5f;
        Piece(3, 4, 0, 1);
        G.nextCellItems[1] = G.InstantiateCellItem(T.Ice);
        G.SaveGrid();
        // Landed items are saved as type_index_timer_…, so the timer 2.5 appears in the third
        // field. Falling items have one more field, which matches their array slot 0–2. Empty
        // preview slots are saved as "null".
        Assert.Equal("10_195_2.5_5", PlayerPrefs.GetString("TetrisColor.Grid.cellItems", ""));
        Assert.Equal("1_34_0_0_0:2_35_0_0_1:3_36_0_0_2", PlayerPrefs.GetString("TetrisColor.Grid.currentCellItems", ""));
        Assert.Equal("null:13_0_0_1:null", PlayerPrefs.GetString("TetrisColor.Grid.nextCellItems", ""));

        // With the resume flag set, loading scene 3 restores this save paused instead of the level
        // layout and clears the flag.
        PlayerPrefs.SetInt("RESUME_ENABLED", 1);
        Engine.LoadScene("3");
        Engine.Frame();
        Assert.Equal(0, PlayerPrefs.GetInt("RESUME_ENABLED", 0));
        Assert.Equal(Grid.STATE.Paused, G.state);
        Assert.Equal(2.5f, G.cellItems.Single().timer);
        Assert.Equal(new[] { 34, 35, 36 }, Cells());
        Assert.Equal(T.Ice, G.nextCellItems[1].cellType);
        Assert.Null(G.nextCellItems[0]);
    }

    [Fact]
    public void TheLevelFileReadsTheSavedCopyFirst()
    {
        Board();
        GameStateData d = GameStateData.instance;
        Assert.StartsWith("14_180_0_0", d.GetLevelString(8));
        // A level with no stored string gives "". It is added without saving, saved, then removed
        // with the delete flag, and LoadData brings the saved copy back, while level 8 is still
        // read from the file.
        Assert.Equal("", d.GetLevelString(99));
        d.ManageData(99, "1_5_0_0", false);
        d.SaveData();
        d.ManageData(99, null, true);
        Assert.Equal("", d.GetLevelString(99));
        d.LoadData();
        Assert.Equal("1_5_0_0", d.GetLevelString(99));
        Assert.StartsWith("14_180_0_0", d.GetLevelString(8));
    }

    [Fact]
    public void TheLevelConstructorPlacesCyclesDeletesSavesAndLoads()
    {
        Board();
        G.state = Grid.STATE.LevelConstructor;
        // The first tap places type 2 and a second tap on the same cell changes it to type 4. With
        // obstacle mode on, a tap places type 14.
        Engine.Tap(Cell(19, 5)); Engine.Frames(3);
        Assert.Equal(2, At(19, 5));
        Engine.Tap(Cell(19, 5)); Engine.Frames(3);
        Assert.Equal(4, At(19, 5));
        G.setObstaclesMode = true;
        Engine.Tap(Cell(19, 6)); Engine.Frames(3);
        G.setObstaclesMode = false;
        // Setting a flag and running two frames performs that action, here saving the board under
        // level 77.
        G.loadLevelNumber = 77;
        G.saveGrid = true;
        Engine.Frames(2);
        Assert.Equal("4_195_0_0:14_196_0_0", GameStateData.instance.GetLevelString(77));
        G.deleteCellItemMode = true;
        Engine.Tap(Cell(19, 5)); Engine.Frames(3);
        Assert.Equal(0, At(19, 5));
        G.clearGrid = true;
        Engine.Frames(2);
        Assert.Empty(G.cellItems);
        G.loadLevel = true;
        Engine.Frames(2);
        Assert.Equal(new[] { 4, 14 }, new[] { At(19, 5), At(19, 6) });
        // Generation fills 50 to 69 items, all within indices 91–179. The random-colour action
        // then gives every item a type from 1 to 7.
        G.generateCells = true;
        Engine.Frames(2);
        Assert.InRange(G.cellItems.Count, 50, 69);
        Assert.All(G.cellItems, c => Assert.InRange(c.gridIndex, 91, 179));
        G.randomCells = true;
        Engine.Frames(2);
        Assert.All(G.cellItems, c => Assert.InRange((int) c.cellType, 1, 7));
    }
}
