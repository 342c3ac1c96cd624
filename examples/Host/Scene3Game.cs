using System;
using System.Text;
using UnityEngine;
using QualatraGameTutorial;
using TetrisColor;

/// <summary>
/// Scene 3 "Game": the puzzle. Camera (orthographic, size 5 at the origin: a 480x800 screen
/// shows x -3..3, y -5..5, 80 pixels per unit), the control buttons, the grid with its points,
/// cell item prefabs (one per type, blank art, silent clip), laser and effect prefabs, the
/// tutorial hand, the tutorial picture, background, hint texts, TextTool and the level-completed
/// prefab. The grid is 10 x 20 cells of 0.4 units from (-2.8, 4) to (1.2, -4): on a 480x800
/// screen cell (row r, column c) is at pixel (32 + 32c, 704 - 32r). The five play buttons sit
/// under the grid, pause / restart / home on the right, below the next preview.
/// </summary>
public static partial class Scenes
{
    static void BuildGame()
    {
        MainCamera();

        // Hidden by the tutorial while its picture covers the grid.
        Camera gridCamera = SceneCamera("Grid Cells Camera");
        gridCamera.depth = 1;

        GameObject background = Quad("Background", null, 0f, 0f, 6f, 10f);
        RandomBackground rb = background.AddComponent<RandomBackground>();
        rb.backgrounds = new Texture2D[3];
        for (int i = 0; i < rb.backgrounds.Length; i++) rb.backgrounds[i] = Art("Background " + (i + 1), 256, 512);

        // Before the grid: Grid's Awake reads ControlButtons.instance.
        GameObject controls = new GameObject("Control Buttons");
        ControlButtons cb = controls.AddComponent<ControlButtons>();
        cb.buttonLeft = GameButton("Button Left", -2.3f, -4.5f, 0.9f, 0.8f);
        cb.buttonDown = GameButton("Button Down", -1.3f, -4.5f, 0.9f, 0.8f);
        cb.buttonRight = GameButton("Button Right", -0.3f, -4.5f, 0.9f, 0.8f);
        cb.buttonRotate = GameButton("Button Rotate", 0.7f, -4.5f, 0.9f, 0.8f);
        cb.buttonChangeColor = GameButton("Button Change Color", 1.7f, -4.5f, 0.9f, 0.8f);
        cb.buttonPause = GameButton("Button Pause", 2.15f, 1.2f, 1.3f, 0.8f);
        cb.buttonRestartLevel = GameButton("Button Restart Level", 2.15f, 0.2f, 1.3f, 0.8f);
        cb.buttonHome = GameButton("Button Home", 2.15f, -0.8f, 1.3f, 0.8f);

        new GameObject("Level Tutorial Text").AddComponent<LevelTutorialText>();

        GameObject howTo = Quad("How To Show Image", null, 0f, 0f, 5f, 8f);
        howTo.AddComponent<HowToShowImage>();
        howTo.renderer.enabled = false;
        foreach (string picture in new[] { "Brick_1", "Brick_2", "Brick_3", "TNT", "TNT-Timer", "Electric", "Ice", "RandomColor" })
            Resources.Register(picture, Art(picture, 256, 512));

        GameObject effects = new GameObject("Effects Manager");
        EffectsManager em = effects.AddComponent<EffectsManager>();
        em.tntExplosion = EffectPrefab("TNT Explosion");
        em.concreteExplosion = EffectPrefab("Concrete Explosion");
        em.electricExplosion = EffectPrefab("Electric Explosion");
        em.iceExplosion = EffectPrefab("Ice Explosion");

        MakeTextTool();

        GameObject hand = Quad("Hand", null, 0f, 0f, 0.6f, 0.6f);
        Hand h = hand.AddComponent<Hand>();

        GameObject gridGo = new GameObject("Grid");
        Grid grid = gridGo.AddComponent<Grid>();
        grid.rows = 20;
        grid.cols = 10;
        grid.textSize = 24;
        grid.upperLeftPoint = GamePoint("Upper Left Point", gridGo.transform, -2.8f, 4f, 1f);
        grid.lowerRightPoint = GamePoint("Lower Right Point", gridGo.transform, 1.2f, -4f, 1f);
        grid.levelPoint = GamePoint("Level Point", gridGo.transform, 1.35f, 4.6f, 1f);
        grid.scorePoint = GamePoint("Score Point", gridGo.transform, 2.95f, 2.4f, 1f);
        grid.nextCellItemPoints = new Transform[Grid.CELL_ITEMS_PER_OBJ];
        for (int i = 0; i < Grid.CELL_ITEMS_PER_OBJ; i++)
        {
            grid.nextCellItemPoints[i] = GamePoint("Next Point " + i, gridGo.transform, 1.75f + 0.4f * i, 3.3f, 0.35f);
        }
        grid.cameraGridCells = gridCamera.gameObject;
        grid.handTutor = h;
        grid.laserPrefab = LaserPrefab();
        grid.levelCompletedPrefab = LevelCompletedPrefab();

        grid.cellItemBluePrefab = CellItemPrefab(CellItem.CELL_TYPE.Blue);
        grid.cellItemGreenPrefab = CellItemPrefab(CellItem.CELL_TYPE.Green);
        grid.cellItemLbluePrefab = CellItemPrefab(CellItem.CELL_TYPE.Lblue);
        grid.cellItemMagentaPrefab = CellItemPrefab(CellItem.CELL_TYPE.Magenta);
        grid.cellItemOrangePrefab = CellItemPrefab(CellItem.CELL_TYPE.Orange);
        grid.cellItemRedPrefab = CellItemPrefab(CellItem.CELL_TYPE.Red);
        grid.cellItemYellowPrefab = CellItemPrefab(CellItem.CELL_TYPE.Yellow);
        grid.cellItemTntPrefab = CellItemPrefab(CellItem.CELL_TYPE.Tnt);
        grid.cellItemBrickPrefab = CellItemPrefab(CellItem.CELL_TYPE.Brick);
        grid.cellItemTntTimerPrefab = CellItemPrefab(CellItem.CELL_TYPE.TntTimer);
        grid.cellItemElectricPrefab = CellItemPrefab(CellItem.CELL_TYPE.Electric);
        grid.cellItemRandomColorPrefab = CellItemPrefab(CellItem.CELL_TYPE.RandomColor);
        grid.cellItemIcePrefab = CellItemPrefab(CellItem.CELL_TYPE.Ice);
        grid.cellItemObstaclePrefab = CellItemPrefab(CellItem.CELL_TYPE.Obstacle);
    }

    /// <summary>
    /// The board for `show`: one row of type numbers per grid row ("." = empty, "*" marks the
    /// falling piece), after a line with the level, state, score and the next preview.
    /// </summary>
    public static void ShowBoard()
    {
        Grid g = Grid.instance;
        if (g == null || g.cells == null || g.cellItems == null) return;
        string[] cells = new string[g.rows * g.cols];
        foreach (CellItem ci in g.cellItems)
            if (ci != null && ci.gridIndex >= 0 && ci.gridIndex < cells.Length) cells[ci.gridIndex] = ((int) ci.cellType).ToString();
        foreach (CellItem ci in g.currentCellItems)
            if (ci != null && ci.gridIndex >= 0 && ci.gridIndex < cells.Length) cells[ci.gridIndex] = (int) ci.cellType + "*";
        StringBuilder next = new StringBuilder();
        foreach (CellItem ci in g.nextCellItems) next.Append(' ').Append(ci == null ? "-" : ((int) ci.cellType).ToString());
        Console.WriteLine("  board: level " + g.level + ", " + g.state + ", score " + g.score + "/" + g.targetScore + ", next" + next);
        for (int r = 0; r < g.rows; r++)
        {
            StringBuilder line = new StringBuilder("  ");
            for (int c = 0; c < g.cols; c++) line.Append((cells[r * g.cols + c] ?? ".").PadLeft(4));
            Console.WriteLine(line.ToString());
        }
    }

    /// <summary>A control button: a quad with the highlight animation the tutorial plays.</summary>
    static GameObject GameButton(string name, float x, float y, float w, float h)
    {
        GameObject go = Quad(name, null, x, y, w, h);
        go.AddComponent<Animation>();
        return go;
    }

    static Transform GamePoint(string name, Transform parent, float x, float y, float scale)
    {
        return Place(new GameObject(name), parent, x, y, scale, scale).transform;
    }

    /// <summary>One cell item prefab: the type's blank quad with its (silent) clip; TNT timers start at 5 s.</summary>
    static CellItem CellItemPrefab(CellItem.CELL_TYPE type)
    {
        GameObject go = GameObject.CreatePrimitive(PrimitiveType.Quad);
        go.name = "CellItem " + type;
        CellItem ci = go.AddComponent<CellItem>();
        ci.cellType = type;
        if (type == CellItem.CELL_TYPE.TntTimer) ci.timerInit = ci.timer = 5f;
        AudioSource source = go.AddComponent<AudioSource>();
        source.playOnAwake = false;
        source.clip = new AudioClip();
        source.clip.name = type + " Sound";
        Engine.MakePrefab(go);
        return ci;
    }

    /// <summary>The laser drawn along a cleared line: EffectSettings with a LineRenderer child.</summary>
    static GameObject LaserPrefab()
    {
        GameObject laser = new GameObject("Laser");
        laser.AddComponent<EffectSettings>();
        GameObject line = new GameObject("Laser Line");
        line.transform.SetParent(laser.transform, false);
        line.AddComponent<LineRenderer>();
        Engine.MakePrefab(laser);
        return laser;
    }

    static GameObject EffectPrefab(string name)
    {
        GameObject go = new GameObject(name);
        Engine.MakePrefab(go);
        return go;
    }
}
