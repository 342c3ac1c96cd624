/*
 * Runs a falling colour-matching game on a board of rows by cols cells, as a MonoBehaviour reached
 * through a static instance. Each movement tick of UpdateRunning drops landed items one row, steps
 * the falling set of three current items down and runs CheckGrid. CheckGrid queues runs of three
 * or more equal colours in rows, columns and both diagonals, adds the blast areas of special
 * items, deletes the queue at 25 points an item and saves the board to PlayerPrefs. When the whole
 * current set has landed, SetCurrentAndNextCellItems turns the three preview items into the new
 * set and generates fresh previews, or ends the game if a spawn cell is taken. Levels 1 to 7 run
 * scripted tutorials through a hand animation whose release callback applies each gesture, and a
 * level-constructor state lets the board be edited by touch and stored as level strings.
 */
using DraraDor;
using LibXML;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace TetrisColor
{
    public class Grid : MonoBehaviour
    {
        #region Variables

        /// <summary>
        /// Size of the current and next arrays and the bound of every loop over them; each set
        /// spawns at grid index i + 4, so its three items take indices 4, 5 and 6 of the top row.
        /// </summary>
        public const int CELL_ITEMS_PER_OBJ = 3; // 3 ITEMS PER OBJECT

        //NOTE: Probability of NOT THE SAME cell to be generated
        public const int PERCENTS_NOT_THE_SAME = 100 - 3; // 100% - PERCENTS_NOT_THE_SAME / 100% 
        
        /// <summary>
        /// Static, so it is shared by every Grid; while true, DisableAllButtons hides the controls,
        /// OnUpHandMessage applies scripted gestures and SetCurrentAndNextCellItems uses scripted
        /// item sets instead of the random generators.
        /// </summary>
        public static bool isTutorialGoing = false;

        /// <summary>
        /// Spawned by ClearTmpList for each run of three or more; it must carry an EffectSettings
        /// component and a LineRenderer among its children.
        /// </summary>
        public GameObject laserPrefab;
        /// <summary>
        /// Tutorial hand that SetHandSequence gives a start and an end cell centre; OnUpHandMessage
        /// is the callback that applies each demonstrated gesture.
        /// </summary>
        public QualatraGameTutorial.Hand handTutor;
        /// <summary>
        /// Turned off while a tutorial picture is shown and turned back on when the picture is
        /// hidden.
        /// </summary>
        public GameObject cameraGridCells;
        /// <summary>
        /// Instantiated once per game end by SetLevelCompletedFailed or SetLevelCompletedSuccess;
        /// Init destroys any leftover LevelCompleted object before a new run.
        /// </summary>
        public GameObject levelCompletedPrefab;

        /// <summary>
        /// Init clamps laserWidth to [-5, 5] and laserDurationInSeconds to [0.01, 5]; the duration
        /// also delays the destruction of deleted items so the laser stays visible over them.
        /// delayTime counts the seconds since the last movement tick.
        /// </summary>
        public float                laserWidth = .25f,
                                    laserDurationInSeconds = .5f,
                                    delayTime = 0f;
        /// <summary>
        /// Font size of the level and score labels; the Next label uses five more.
        /// </summary>
        public int                  textSize = 31;
                                    

        // --------------------------------------------------------------
        //                     * CONFIG PARAMS *       
        // --------------------------------------------------------------
        
        //NOTE: this indicates the time delay for next movement 
        //      should be taken a look when checking 
        //      if current items are generated
        public float                delayMovement           = 1f; 

        /// <summary>
        /// Clamped to [5, 25] in InitAwake. The tutorial scripts and the fixed board of levels 2 to
        /// 7 address cells by fixed indices up to 177, which assume 10 columns and enough rows to
        /// reach those indices.
        /// </summary>
        public int                  rows = 20,
                                    cols = 10;

        //NOTE: use this for tutorial purposes
        private float               _seconds = 2f; 

        /// <summary>
        /// Items that have landed, plus level obstacles; these are the items saved, scanned for
        /// matches and moved by MoveDownGridCellItems. Every lookup searches this list linearly by
        /// gridIndex, so a cell's item is found by scanning, not by list position.
        /// </summary>
        public List<CellItem>       cellItems; // all cell items inside thr grid
        /// <summary>
        /// The falling set; an entry becomes null once its item lands and is appended to cellItems,
        /// so a set can land one item at a time.
        /// </summary>
        public CellItem[]           currentCellItems; // current items to be played
        /// <summary>
        /// Preview set shown at nextCellItemPoints 0 to 2 with gridIndex -1;
        /// SetCurrentAndNextCellItems promotes it only when all three entries are non-null.
        /// </summary>
        public CellItem[]           nextCellItems; // next 3 cell items
        
        //NOTE: normal cell items
        public CellItem             cellItemBluePrefab,
                                    cellItemGreenPrefab,
                                    cellItemLbluePrefab,
                                    cellItemMagentaPrefab,
                                    cellItemOrangePrefab,
                                    cellItemRedPrefab,
                                    cellItemYellowPrefab;
        //NOTE: special cell items
        public CellItem             cellItemTntPrefab,
                                    cellItemBrickPrefab,
                                    cellItemTntTimerPrefab,
                                    cellItemElectricPrefab,
                                    cellItemRandomColorPrefab,
                                    cellItemIcePrefab,
                                    cellItemObstaclePrefab;
        

        //NOTE: these will be added or edited inside the Unity3D
        public float                gameTimeDuration;
        /// <summary>
        /// Derived each running frame from gameTimeDuration, e.g. 125.4 seconds gives 2 minutes and
        /// 5 seconds.
        /// </summary>
        public int                  minutes,
                                    seconds;

        //NOTE: this member is needed to be public, it is used inside ControlButtons class
        public STATE                state;

        //NOTE: 0,1,2: current    3,4,5: next0   6,7,8: next1   9,10,11: next2
        public Transform[]          nextCellItemPoints = null;

        //NOTE: grid boundaries
        public Transform            upperLeftPoint = null,
                                    lowerRightPoint = null;

        /// <summary>
        /// Anchor positions for the level and score labels queued in LateUpdate.
        /// </summary>
        public Transform            levelPoint = null,
                                    scorePoint = null;
        //NOTE: center of cells 
        //      each obsj for computing distance to find hit position
        public List<Vector3>        cells = null; 
        /// <summary>
        /// Board size in world units: the absolute distance between upperLeftPoint and
        /// lowerRightPoint on each axis.
        /// </summary>
        public float                width,
                                    height;
        /// <summary>
        /// Size of one cell, width / cols and height / rows; it is also the x and y scale of every
        /// spawned item and the unit of the tutorial gesture distances.
        /// </summary>
        public float                cellWidth,
                                    cellHeight;
        /// <summary>
        /// showScore trails score by about three points a frame in Update, so the displayed counter
        /// rolls up instead of jumping.
        /// </summary>
        public int                  level,
                                    showScore; //NOTE: just for display purposes only
        /// <summary>
        /// Each deleted item adds 25 to score; targetScore is 1000 for levels 1 to 7 and 200 ×
        /// level afterwards, and reaching it decides success when the game ends.
        /// </summary>
        public int                  score,
                                    targetScore;

        /// <summary>
        /// Gates the board drawing in OnDrawGizmos.
        /// </summary>
        public bool                 enableGizmos = false;

        //NOTE: TMP MULTIPURPOSE #1
        private List<CellItem>      tmpList = null,
                                    listDeleteCells = null;
        //NOTE: TMP MULTIPURPOSE #2
        private List<int>           tmpIntList = null;

        //NOTE: TMP MULTIPURPOSE #3
        private CellItem            tmpCellItem1,
                                    tmpCellItem2;
        //NOTE: TMP MULTIPURPOSE #4
        private CellItem.CELL_TYPE   tmpCellType;

        // VERY IMPORTANT TMP VECTORS
        private Vector3             _v31,
                                    _v32;
        /// <summary>
        /// Scale of buttonChangeColor taken in InitAwake, put back onto all five game-play buttons
        /// when their tutorial animations stop.
        /// </summary>
        private Vector2             _initialGamePlayButtonLocalScale;
        /// <summary>
        /// _setCurrentAndNextCellItems is raised by MoveDownCurrentCellItems when every current
        /// slot is empty and consumed by UpdateRunning to spawn the next set; _flag is a scratch
        /// result shared by several methods.
        /// </summary>
        private bool                _flag,
                                    _setCurrentAndNextCellItems;
        /// <summary>
        /// Scratch indices for the string parsers; in those loops _index is overwritten while the
        /// type field is parsed and only afterwards set to the slot number.
        /// </summary>
        private int                 _index,
                                    _ii,
                                    _jj;
        private float               _f;
        private GameObject          _go;
        private string              _str;
        private string[]            _strArr1,
                                    _strArr2;
        //NOTE: 0 INIT
        private int                 _step,
                                    _stepGenerator;
        #endregion




        #region Grid Contructor variables

        // --------------------------------------------------------------
        //                     * LEVEL CONTRUCTOR *       
        // --------------------------------------------------------------
        
        public bool                 clearGrid = false,
                                    saveGrid = false,
                                    deleteCellItemMode = false,
                                    setObstaclesMode = false,
                                    deleteObstaclesMode = false,
                                    loadLevel = false,
                                    randomCells = false,
                                    generateCells = false;
        /// <summary>
        /// Touch position in world space and the cell centre it is compared with in
        /// LevelConstructorUpdate.
        /// </summary>
        private Vector3             _vec3,
                                    _vec3_2;
        /// <summary>
        /// Nearest distance found so far by the touch search, which starts at 100 world units, and
        /// the distance just measured.
        /// </summary>
        private float               _min,
                                    _dist;
        /// <summary>
        /// _iMin holds the nearest cell index or a picked candidate position, _tmpInt a random
        /// count, and _countMin the type number of the touched cell's item.
        /// </summary>
        private int                 _iMin,
                                    _tmpInt,
                                    _countMin;
        // NOTE: the number of level to loads
        public int                  loadLevelNumber = -1; 
        /// <summary>
        /// Second level source for the constructor, used when loadLevelNumber has no stored string;
        /// same colon-separated type_index_timer_timerInit entries.
        /// </summary>
        public string               loadLevelString = string.Empty;
        /// <summary>
        /// Scratch item for the constructor methods, which instantiate prefabs directly instead of
        /// through InstantiateCellItem.
        /// </summary>
        private CellItem            cellItem = null;
        /// <summary>
        /// Staging list for the constructor, so that cellItems is not changed while it is being
        /// enumerated.
        /// </summary>
        private List<CellItem>      _tmpCells = new List<CellItem>();

        #endregion




        #region Variable Instance

        /// <summary>
        /// Set to the Grid whose InitAwake ran last; SetGameOver writes the resume save through it.
        /// </summary>
        public static Grid instance = null;

        #endregion




        #region Main Methods

        /// <summary>
        /// Program starts here, and Awake is called before Start
        /// </summary>
        void Awake() {
            InitAwake();
        }
        /// <summary>
        /// Builds the board geometry and the empty containers. It reads ControlButtons.instance, so
        /// that object must already exist when this Awake runs, and it loads the XML level data
        /// that Init later queries with GetLevelString.
        /// </summary>
        public void InitAwake() {
            instance            = this;

            width               = Mathf.Abs(lowerRightPoint.position.x - upperLeftPoint.position.x);
            height              = Mathf.Abs(lowerRightPoint.position.y - upperLeftPoint.position.y);

            // Clamping happens before the cell size is computed, so the board is always divided
            // into 5 to 25 cells on each axis.
            rows                = Mathf.Clamp(rows, 5, 25);
            cols                = Mathf.Clamp(cols, 5, 25);

            // For example a board 5 units wide and 10 high with 10 columns and 20 rows gives cells
            // of 0.5 × 0.5 units.
            cellWidth           = width / cols;
            cellHeight          = height / rows;

            //NOTE: 0 SET ALL ZEROS
            
            cells               = new List<Vector3>();

            // Cell centres are stored row by row from the top-left: index = row × cols + col, x
            // grows to the right and y shrinks downwards. With 10 columns index 23 is row 2,
            // column 3, centred at left + 3.5 × cellWidth and top − 2.5 × cellHeight.
            for (int i = 0; i < rows; i++) {
                for (int c = 0; c < cols; c++) {
                    _v31        = new Vector3(upperLeftPoint.position.x + cellWidth * (c + 0.5f), upperLeftPoint.position.y - cellHeight * (i + 0.5f), upperLeftPoint.position.z);
                    cells.Add(_v31);
                }
            }

            // All working lists are created here, before Start, so Init can clear and fill them on
            // its first call.
            cellItems           = new List<CellItem>();

            //NOTE: assuming #CELL_ITEMS_PER_OBJ CELL ITEMS
            currentCellItems    = new CellItem[CELL_ITEMS_PER_OBJ];
            nextCellItems       = new CellItem[CELL_ITEMS_PER_OBJ];
            tmpList             = new List<CellItem>();
            listDeleteCells     = new List<CellItem>();
            tmpIntList          = new List<int>();

            _initialGamePlayButtonLocalScale = ControlButtons.instance.buttonChangeColor.transform.localScale;

            // Loaded at this point so that level strings are available when Start calls Init.
            LibXML.GameStateData.instance.LoadData();
        }

        /// <summary>
        /// called after InitAwake
        /// </summary>
        void Start() {
            Init();
        }
        /// <summary>
        /// Initialize shot parameters like
        /// resume game, load params etc...
        /// </summary>
        public void Init() {
            // Init is also the callback name given to LevelCompleted, so it has to reset a board
            // that may still hold items; the clamps keep the laser settings from the Inspector in
            // range.
            laserWidth              = Mathf.Clamp(laserWidth, -5f, 5f);
            laserDurationInSeconds  = Mathf.Clamp(laserDurationInSeconds, 0.01f, 5f);

            //NOTE: level completed OBJECT
            if (null != DraraDor.LevelCompleted.instance && null != DraraDor.LevelCompleted.instance.gameObject) {
                // DestroyImmediate removes the result screen within this frame, before the new
                // board is built.
                DestroyImmediate(DraraDor.LevelCompleted.instance.gameObject);
            }

            // NOTE: set backgrounds 
            RandomBackground.Instance.SetRandomBackground();

            // The global level number drives everything below: targetScore, fall speed, tutorial
            // use and which generator SetCurrentAndNextCellItems calls.
            level = JalbeNor.LevelManager.GetGlobalLevelNumber(JalbeNor.LevelManager.GetCurrentGroup(), 
                                                                          JalbeNor.LevelManager.GetCurrentLevelInCurrentGroup());

            // Level 8 gives a target of 1600, which is 64 deleted items at 25 points each.
            if (level > 7) {
                targetScore     = 200 * level;                
                isTutorialGoing = false;
            } else {
                //NOTE: LEVEL IN [1,7]
                targetScore     = 1000;

                // Both tutorial counters restart at 1: _step selects the hand script step in
                // SetHandSequence and OnUpHandMessage, _stepGenerator the scripted item set in
                // SetCurrentAndNextCellItems.
                _step = 1;
                _stepGenerator = 1;
                isTutorialGoing = true;
                // Called after isTutorialGoing is set to true, because DisableAllButtons does
                // nothing while it is false.
                DisableAllButtons();

                // Starts the first scripted step after a two-second wait; every later step is
                // started from OnUpHandMessage.
                StartCoroutine(SetHandSequence(_seconds));
            }

            ScoreFlash.Instance.PushLocal("Level " + level);

            // NOTE: 0.00,  .375 <= delayMovement <= .675
            delayMovement = (201 - level) / 200f;
            // Seconds between movement ticks. Levels up to 66 get 0.675 (level 66 gives 135 /
            // 200), level 100 gives 101 / 200 = 0.505, and from level 126 on the value stays at
            // the lower bound of 0.375.
            delayMovement = Mathf.Clamp(delayMovement, 0.375f, 0.675f);

            // NOTE: if user es resuming a game
            if (1 == PlayerPrefs.GetInt("RESUME_ENABLED", 0)) {
                // A resumed game restores state, score, timers and all three item groups from
                // PlayerPrefs instead of building a new board; for levels 1 to 7 the tutorial
                // coroutine started above still runs.
                LoadGrid();
                PlayerPrefs.SetInt("RESUME_ENABLED", 0); //NOTE: to avoid conflicts after the game locks the RESUME
            }

            // NOTE: never saved, start a new
            else {
                // Tutorial levels 2 to 7 use a fixed board and fixed previews. Returning here
                // skips ClearSavedGrid and the normal generator and leaves state unchanged; for
                // these levels the first tutorial step assigns Running.
                if (2 <= level && level <= 7) {
                    LoadGridLevelFromTwoTillSeven();
                    return;
                }

                // Init makes the first Update move to Running through UpdateInit.
                state               = STATE.Init;
                showScore           = score = 0;
                gameTimeDuration    = 0f;
                delayTime           = 0f;

                ClearGrid();
                // Resets the resume keys to zeros and empty strings; the first CheckGrid pass then
                // overwrites them with the new board.
                ClearSavedGrid();

                // With the previews empty nothing is promoted, so this call only generates the
                // first current set at indices 4 to 6 and a new preview set; it also runs
                // CheckGrid and the spawn-cell test against the cleared board.
                SetCurrentAndNextCellItems();

                // NOTE: after leveL=7 init cell items grid
                if (level > 7) {
                    // NOTE: loadLevelString   : get the xml level data from LevelManager
                    _str = LibXML.GameStateData.instance.GetLevelString(level);
                    // The level layout is added after the first set is spawned, so the spawn-cell
                    // test above ran on an empty board.
                    InitGridCellItems(_str);
                }
            }
        }
        /// <summary>
        /// Plays one scripted tutorial step chosen by level and _step: wait, highlight the control
        /// being taught, give the hand a start and end cell centre and flash hint texts. It never
        /// advances _step; OnUpHandMessage does that and starts the next run with its own wait, so
        /// each hand release starts one new run.
        /// </summary>
        private IEnumerator SetHandSequence(float secondsToWait) {
            if (!isTutorialGoing) {
                yield return null;
            }

            switch (level) {
                case 1:
                    //NOTE: STEP 1 ==> UP
                    if (1 == _step) {
                        // After the wait every control is hidden and the one being taught is shown
                        // again, because DisableAllButtons returns true and that value is assigned
                        // to the control's renderer.
                        yield return new WaitForSeconds(secondsToWait);
                        // NOTE: DISABLE ALL BUTTONS
                        ControlButtons.instance.buttonRotate.renderer.enabled = DisableAllButtons();

                        if (isTutorialGoing) {
                            // CrossFade with a zero fade switches the highlighted button straight
                            // to its looping clip; DisableAllButtonAnimations stops it when the
                            // tutorial ends.
                            ControlButtons.instance.buttonRotate.animation.CrossFade("Button2x2Loop", 0f);

                            handTutor.seconds   = .7f;
                            // With 10 columns cells 102 and 72 share column 2 and lie three rows
                            // apart, so the hand traces an upward swipe inside the board.
                            handTutor.SetHand(cells[102], cells[72]);

                            ScoreFlash.Instance.PushLocal(LevelTutorialText.instance.MOVE_UP);
                        }

                        yield return new WaitForSeconds(_seconds);
                        ScoreFlash.Instance.PushLocal(LevelTutorialText.instance.INSIDE_GRID);

                        yield return new WaitForSeconds(_seconds * .5f);
                    } 
                    //NOTE: STEP 2 ==> CLICK
                    else if (2 == _step) {
                        yield return new WaitForSeconds(secondsToWait * 2);
                        //NOTE: DISABLE ALL BUTTONS
                        ControlButtons.instance.buttonChangeColor.renderer.enabled = DisableAllButtons();

                        if (isTutorialGoing) {
                            ControlButtons.instance.buttonChangeColor.animation.CrossFade("Button2x2Loop", 0f);

                            handTutor.seconds   = .7f;
                            // Start and end differ by only 0.1 units on each axis, so the hand
                            // shows a tap on cell 122.
                            handTutor.SetHand(cells[122], cells[122] + new Vector3(.1f, .1f, 0));

                            ScoreFlash.Instance.PushLocal(LevelTutorialText.instance.CLICK);
                        }

                        yield return new WaitForSeconds(_seconds);
                        ScoreFlash.Instance.PushLocal(LevelTutorialText.instance.INSIDE_GRID);

                        yield return new WaitForSeconds(_seconds * .5f);
                    } 
                    //NOTE: STEP 3 ==> LEFT
                    else if (3 == _step) {
                        yield return new WaitForSeconds(secondsToWait * 2);
                        //NOTE: DISABLE ALL BUTTONS
                        ControlButtons.instance.buttonLeft.renderer.enabled = DisableAllButtons();

                        if (isTutorialGoing) {
                            ControlButtons.instance.buttonLeft.animation.CrossFade("Button2x2Loop", 0f);

                            handTutor.seconds   = .7f;
                            // Row 12 from column 7 to column 0: seven cells, the distance of the
                            // GestureLeft(7 × cellWidth) applied on release.
                            handTutor.SetHand(cells[127], cells[120]);

                            ScoreFlash.Instance.PushLocal(LevelTutorialText.instance.LONG_LEFT_MOVE);
                        }

                        yield return new WaitForSeconds(_seconds);
                        ScoreFlash.Instance.PushLocal(LevelTutorialText.instance.INSIDE_GRID);

                        yield return new WaitForSeconds(_seconds * 2.5f);
                    } 
                    //NOTE: STEP 4 ==> RIGHT
                    else if (4 == _step) {
                        yield return new WaitForSeconds(secondsToWait * 4);
                        //NOTE: DISABLE ALL BUTTONS
                        ControlButtons.instance.buttonRight.renderer.enabled = DisableAllButtons();

                        if (isTutorialGoing) {
                            ControlButtons.instance.buttonRight.animation.CrossFade("Button2x2Loop", 0f);

                            handTutor.seconds   = .7f;
                            // Row 12 from column 2 to column 9, the mirror of the previous step,
                            // applied as GestureRight(7 × cellWidth).
                            handTutor.SetHand(cells[122], cells[129]);

                            ScoreFlash.Instance.PushLocal(LevelTutorialText.instance.LONG_RIGHT_MOVE);
                        }

                        yield return new WaitForSeconds(_seconds);
                        ScoreFlash.Instance.PushLocal(LevelTutorialText.instance.INSIDE_GRID);

                        yield return new WaitForSeconds(_seconds * .5f);
                    } 
                    //NOTE: STEP 5 ==> DOWN
                    else if (5 == _step) {
                        yield return new WaitForSeconds(2 * secondsToWait);
                        //NOTE: DISABLE ALL BUTTONS
                        ControlButtons.instance.buttonDown.renderer.enabled = DisableAllButtons();

                        if (isTutorialGoing) {
                            ControlButtons.instance.buttonDown.animation.CrossFade("Button2x2Loop", 0f);

                            handTutor.seconds   = .7f;
                            // Column 5 from row 1 to row 15: fourteen rows, matching
                            // GestureDown(14 × cellHeight).
                            handTutor.SetHand(cells[15], cells[155]);

                            ScoreFlash.Instance.PushLocal(LevelTutorialText.instance.LONG_DOWN_MOVE);
                        }

                        yield return new WaitForSeconds(_seconds);
                        ScoreFlash.Instance.PushLocal(LevelTutorialText.instance.INSIDE_GRID);

                        yield return new WaitForSeconds(_seconds * .5f);
                    } 
                    else if (6 == _step) {
                        // From this step on the return value of DisableAllButtons is not used, so
                        // every control stays hidden while the matching rules are shown.
                        yield return new WaitForSeconds(2 * secondsToWait);
                        //NOTE: DISABLE ALL BUTTONS
                        DisableAllButtons();

                        handTutor.seconds   = .7f;
                        handTutor.SetHand(cells[15], cells[155]);

                        ScoreFlash.Instance.PushLocal(LevelTutorialText.instance.COLLECT_3_AND_MORE);
                        yield return new WaitForSeconds(_seconds * .5f);
                        ScoreFlash.Instance.PushLocal(LevelTutorialText.instance.EQUAL_COLORS);

                        yield return new WaitForSeconds(_seconds);
                        ScoreFlash.Instance.PushLocal(LevelTutorialText.instance.HORIZONTALLY);

                        yield return new WaitForSeconds(_seconds * .5f);
                    } 
                    else if (7 == _step) {
                        yield return new WaitForSeconds(2 * secondsToWait);

                        handTutor.seconds   = .7f;
                        // Cell 125 to 85 is four rows up in column 5; on release it becomes
                        // GestureUp, the gesture paired with buttonRotate in the first step.
                        handTutor.SetHand(cells[125], cells[85]);

                        ScoreFlash.Instance.PushLocal(LevelTutorialText.instance.COLLECT_3_AND_MORE);
                        yield return new WaitForSeconds(_seconds * .5f);
                        ScoreFlash.Instance.PushLocal(LevelTutorialText.instance.EQUAL_COLORS);

                        yield return new WaitForSeconds(_seconds);
                        ScoreFlash.Instance.PushLocal(LevelTutorialText.instance.VERTICALLY);

                        yield return new WaitForSeconds(_seconds * .5f);
                    } 
                    else if (8 == _step) {
                        yield return new WaitForSeconds(2 * secondsToWait);

                        handTutor.seconds   = .7f;
                        // A one-column move to the left, applied as GestureLeft(cellWidth).
                        handTutor.SetHand(cells[125], cells[124]);
                    } 
                    else if (9 == _step) {
                        yield return new WaitForSeconds(2 * secondsToWait);

                        handTutor.seconds   = .7f;
                        handTutor.SetHand(cells[125], cells[85]);
                    } 
                    else if (10 == _step) {
                        yield return new WaitForSeconds(2 * secondsToWait);

                        handTutor.seconds   = .7f;
                        // Four columns to the left, applied as GestureLeft(4 × cellWidth).
                        handTutor.SetHand(cells[125], cells[121]);


                        ScoreFlash.Instance.PushLocal(LevelTutorialText.instance.COLLECT_3_AND_MORE);
                        yield return new WaitForSeconds(_seconds * .5f);
                        ScoreFlash.Instance.PushLocal(LevelTutorialText.instance.EQUAL_COLORS);

                        yield return new WaitForSeconds(_seconds);
                        ScoreFlash.Instance.PushLocal(LevelTutorialText.instance.DIAGONALLY_RIGHT);

                        yield return new WaitForSeconds(_seconds * .5f);
                    } 
                    else if (11 == _step) {
                        yield return new WaitForSeconds(2 * secondsToWait);

                        handTutor.seconds   = .7f;
                        handTutor.SetHand(cells[15], cells[155]);
                    }
                    else if (12 == _step) {
                        yield return new WaitForSeconds(2 * secondsToWait);

                        handTutor.seconds   = .7f;
                        handTutor.SetHand(cells[125], cells[85]);
                    }
                    else if (13 == _step) {
                        yield return new WaitForSeconds(2 * secondsToWait);

                        handTutor.seconds   = .7f;
                        // Three columns to the left, applied as GestureLeft(3 × cellWidth).
                        handTutor.SetHand(cells[125], cells[122]);
                    }
                    else if (14 == _step) {
                        yield return new WaitForSeconds(secondsToWait);

                        handTutor.seconds   = .7f;
                        // Column 5 from row 1 to row 6, five rows, applied as the final
                        // GestureDown(5 × cellHeight).
                        handTutor.SetHand(cells[15], cells[65]);
                    }
                break;

                case 2:
                    //NOTE: BRICK 1
                    if (1 == _step) {
                        // Paused makes Update skip UpdateRunning, so nothing falls while the
                        // picture is shown; the grid camera is switched off for the same period.
                        state = STATE.Paused;

                        HowToShowImage.instance.SetTexture("Brick_1");
                        HowToShowImage.instance.renderer.enabled = true;
                        cameraGridCells.gameObject.SetActive(false);

                        // With the two-second wait passed in by Init the picture stays up for 7
                        // seconds, and the hand starts 3 seconds after play resumes.
                        yield return new WaitForSeconds(3.5f * secondsToWait);

                        HowToShowImage.instance.renderer.enabled = false;
                        cameraGridCells.SetActive(true);

                        state = STATE.Running;

                        yield return new WaitForSeconds(1.5f * secondsToWait);

                        handTutor.seconds   = .7f;
                        handTutor.SetHand(cells[102], cells[72]);
                    }
                    else if (2 == _step) {
                        yield return new WaitForSeconds(1.5f * secondsToWait);

                        handTutor.seconds   = .7f;
                        // Column 1 from row 1 to row 12, eleven rows, applied as GestureDown(11 ×
                        // cellHeight).
                        handTutor.SetHand(cells[11], cells[121]);
                    }
                    //NOTE: BRICK 2
                    else if (3 == _step) {
                        yield return new WaitForSeconds(1.5f * secondsToWait);
                        state = STATE.Paused;

                        HowToShowImage.instance.SetTexture("Brick_2");
                        HowToShowImage.instance.renderer.enabled = true;
                        cameraGridCells.gameObject.SetActive(false);

                        yield return new WaitForSeconds(3.5f * secondsToWait);

                        HowToShowImage.instance.renderer.enabled = false;
                        cameraGridCells.SetActive(true);

                        state = STATE.Running;

                        yield return new WaitForSeconds(1.5f * secondsToWait);

                        handTutor.seconds   = .7f;
                        handTutor.SetHand(cells[102], cells[72]);
                    }
                    else if (4 == _step) {
                        yield return new WaitForSeconds(1.5f * secondsToWait);

                        handTutor.seconds   = .7f;
                        handTutor.SetHand(cells[11], cells[121]);
                    }
                    //NOTE: BRICK 3
                    else if (5 == _step) {
                        yield return new WaitForSeconds(1.5f * secondsToWait);
                        state = STATE.Paused;

                        HowToShowImage.instance.SetTexture("Brick_3");
                        HowToShowImage.instance.renderer.enabled = true;
                        cameraGridCells.gameObject.SetActive(false);

                        yield return new WaitForSeconds(3.1f * secondsToWait);

                        HowToShowImage.instance.renderer.enabled = false;
                        cameraGridCells.SetActive(true);

                        state = STATE.Running;

                        yield return new WaitForSeconds(.75f * secondsToWait);

                        handTutor.seconds   = .7f;
                        // Column 1 from row 1 to row 15, fourteen rows, applied as GestureDown(14
                        // × cellHeight) in the last level-2 step.
                        handTutor.SetHand(cells[11], cells[151]);
                    }
                break;

                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                    //NOTE: BONUS
                    if (1 == _step) {
                        state = STATE.Paused;
                        if (3 == level) {
                            HowToShowImage.instance.SetTexture("TNT");
                        } else if (4 == level) {
                            HowToShowImage.instance.SetTexture("TNT-Timer");
                        } else if (5 == level) {
                            HowToShowImage.instance.SetTexture("Electric");
                        } else if (6 == level) {
                            HowToShowImage.instance.SetTexture("Ice");
                        } else if (7 == level) {
                            HowToShowImage.instance.SetTexture("RandomColor");
                        }
                        HowToShowImage.instance.renderer.enabled = true;
                        cameraGridCells.gameObject.SetActive(false);

                        yield return new WaitForSeconds(3.5f * secondsToWait);

                        HowToShowImage.instance.renderer.enabled = false;
                        cameraGridCells.SetActive(true);

                        state = STATE.Running;

                        yield return new WaitForSeconds(1.5f * secondsToWait);

                        handTutor.seconds   = .7f;
                        // Column 0 moved three rows up, applied as GestureUp on release.
                        handTutor.SetHand(cells[100], cells[70]);
                    }
                    else if (2 == _step) {
                        yield return new WaitForSeconds(1.5f * secondsToWait);

                        handTutor.seconds   = .7f;
                        // Column 0 from row 1 to row 12, applied as GestureDown(11 × cellHeight)
                        // in the last step.
                        handTutor.SetHand(cells[10], cells[120]);
                    }
                break;

            }
        }

        public void OnDownHandMessage() {
        }
        public void OnDragHandMessage() {
        }

        /// <summary>
        /// Called when the tutorial hand finishes its gesture, 
        /// performs the gesture and goes to the next tutorial step
        /// </summary>
        public void OnUpHandMessage() {
            // Does nothing once the tutorial has ended, so a late hand event cannot replay a
            // gesture.
            if (!isTutorialGoing) {
                return;
            }

            // Each branch applies the gesture the hand just showed through ControlButtons,
            // advances _step and starts SetHandSequence for the next step; the factor on _seconds
            // sets that step's base wait.
            switch (level) {
                case 1:
                    if (1 == _step) {
                        ControlButtons.instance.GestureUp();
                        _step++;
                        StartCoroutine(SetHandSequence(_seconds * .5f));
                    }
                    else if (2 == _step) {
                        ControlButtons.instance.GestureClick();
                        _step++;
                        StartCoroutine(SetHandSequence(_seconds * .5f));
                    }
                    else if (3 == _step) {
                        ControlButtons.instance.GestureLeft(7 * cellWidth);
                        _step++;
                        StartCoroutine(SetHandSequence(_seconds * .5f));
                    }
                    else if (4 == _step) {
                        ControlButtons.instance.GestureRight(7 * cellWidth);
                        _step++;
                        StartCoroutine(SetHandSequence(_seconds * .5f));
                    }
                    else if (5 == _step) {
                        ControlButtons.instance.GestureDown(14 * cellHeight);
                        _step++;
                        // Steps 5 and 6 pass the full two-second base instead of one second, and
                        // SetHandSequence doubles it again for these steps.
                        StartCoroutine(SetHandSequence(_seconds));
                    }
                    else if (6 == _step) {
                        ControlButtons.instance.GestureDown(14 * cellHeight);
                        _step++;
                        StartCoroutine(SetHandSequence(_seconds));
                    }
                    else if (7 == _step) {
                        ControlButtons.instance.GestureUp();
                        _step++;
                        StartCoroutine(SetHandSequence(_seconds * .75f));
                    }
                    else if (8 == _step) {
                        ControlButtons.instance.GestureLeft(cellWidth);
                        _step++;
                        StartCoroutine(SetHandSequence(_seconds * .75f));
                    }
                    else if (9 == _step) {
                        ControlButtons.instance.GestureUp();
                        _step++;
                        StartCoroutine(SetHandSequence(_seconds * .75f));
                    }
                    else if (10 == _step) {
                        ControlButtons.instance.GestureLeft(4 * cellWidth);
                        _step++;
                        StartCoroutine(SetHandSequence(_seconds * .75f));
                    }
                    else if (11 == _step) {
                        ControlButtons.instance.GestureDown(14 * cellHeight);
                        _step++;
                        StartCoroutine(SetHandSequence(_seconds * .75f));
                    }
                    else if (12 == _step) {
                        ControlButtons.instance.GestureUp();
                        _step++;
                        StartCoroutine(SetHandSequence(_seconds * .5f));
                    }
                    else if (13 == _step) {
                        ControlButtons.instance.GestureLeft(3 * cellWidth);
                        _step++;
                        StartCoroutine(SetHandSequence(_seconds * .85f));
                    }
                    //NOTE: LAST STEP, TUTORIAL FINISHED
                    else if (14 == _step) {
                        ControlButtons.instance.GestureDown(5 * cellHeight);
                        _step++;
                        // Ending the tutorial here makes the next spawn use the random generators
                        // and turns DisableAllButtons into a no-op.
                        isTutorialGoing = false;
                        // Shows every control, stops the highlight animations and flashes the
                        // hand-over message.
                        EnableAllButtons();
                    }
                break;

                case 2:
                    if (1 == _step) {
                        ControlButtons.instance.GestureUp();
                        _step++;
                        StartCoroutine(SetHandSequence(_seconds * .5f));
                    }
                    else if (2 == _step) {
                        ControlButtons.instance.GestureDown(11 * cellHeight);
                        _step++;
                        StartCoroutine(SetHandSequence(_seconds * .5f));
                    }
                    else if (3 == _step) {
                        ControlButtons.instance.GestureUp();
                        _step++;
                        StartCoroutine(SetHandSequence(_seconds * .5f));
                    }
                    else if (4 == _step) {
                        ControlButtons.instance.GestureDown(11 * cellHeight);
                        _step++;
                        StartCoroutine(SetHandSequence(_seconds * 1.5f));
                    }
                    //NOTE: LAST STEP, TUTORIAL FINISHED
                    else if (5 == _step) {
                        ControlButtons.instance.GestureDown(14 * cellHeight);
                        _step++;
                        isTutorialGoing = false;
                        EnableAllButtons();
                    }
                break;

                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                    if (1 == _step) {
                        ControlButtons.instance.GestureUp();
                        _step++;
                        StartCoroutine(SetHandSequence(_seconds * .5f));
                    }
                    //NOTE: LAST STEP, TUTORIAL FINISHED
                    else if (2 == _step) {
                        ControlButtons.instance.GestureDown(11 * cellHeight);
                        _step++;
                        isTutorialGoing = false;
                        EnableAllButtons();
                    }
                break;
            }
        }

        /// <summary>
        /// Hides all control buttons while the tutorial is going
        /// </summary>
        /// <returns>always true</returns>
        public bool DisableAllButtons() {
            // Returning true even when nothing is hidden lets callers assign the result straight
            // to a renderer's enabled flag.
            if (!isTutorialGoing) {
                return true;
            }
            // Hides the renderers of all eight controls, including home, pause and restart.
            ControlButtons.instance.buttonChangeColor.renderer.enabled  = false;
            ControlButtons.instance.buttonDown.renderer.enabled         = false;
            ControlButtons.instance.buttonHome.renderer.enabled         = false;
            ControlButtons.instance.buttonLeft.renderer.enabled         = false;
            ControlButtons.instance.buttonPause.renderer.enabled        = false;
            ControlButtons.instance.buttonRestartLevel.renderer.enabled = false;
            ControlButtons.instance.buttonRight.renderer.enabled        = false;
            ControlButtons.instance.buttonRotate.renderer.enabled       = false;
            return true;
        }

        /// <summary>
        /// Shows all control buttons again after the tutorial
        /// </summary>
        public void EnableAllButtons() {
            // Shows the same eight controls again without checking isTutorialGoing.
            ControlButtons.instance.buttonChangeColor.renderer.enabled  = true;
            ControlButtons.instance.buttonDown.renderer.enabled         = true;
            ControlButtons.instance.buttonHome.renderer.enabled         = true;
            ControlButtons.instance.buttonLeft.renderer.enabled         = true;
            ControlButtons.instance.buttonPause.renderer.enabled        = true;
            ControlButtons.instance.buttonRestartLevel.renderer.enabled = true;
            ControlButtons.instance.buttonRight.renderer.enabled        = true;
            ControlButtons.instance.buttonRotate.renderer.enabled       = true;

            DisableAllButtonAnimations();

            ScoreFlash.Instance.PushLocal("Now you try !");
        }

        /// <summary>
        /// Stops the buttons animations and restores their initial local scale
        /// </summary>
        public void DisableAllButtonAnimations() {
            // Only these five game-play buttons are given highlight animations by the tutorial, so
            // only they are stopped and rescaled.
            ControlButtons.instance.buttonChangeColor.animation.Stop();
            ControlButtons.instance.buttonLeft.animation.Stop();
            ControlButtons.instance.buttonDown.animation.Stop();
            ControlButtons.instance.buttonRight.animation.Stop();
            ControlButtons.instance.buttonRotate.animation.Stop();

            // All five take the scale recorded from buttonChangeColor in InitAwake, so they must
            // share one resting size.
            ControlButtons.instance.buttonChangeColor.transform.localScale  = _initialGamePlayButtonLocalScale;
            ControlButtons.instance.buttonLeft.transform.localScale         = _initialGamePlayButtonLocalScale;
            ControlButtons.instance.buttonDown.transform.localScale         = _initialGamePlayButtonLocalScale;
            ControlButtons.instance.buttonRight.transform.localScale        = _initialGamePlayButtonLocalScale;
            ControlButtons.instance.buttonRotate.transform.localScale       = _initialGamePlayButtonLocalScale;
        }

        /// <summary>
        /// Destroy all grid information inside the grid and current cell list
        /// </summary>
        public void ClearGrid() {
            // DestroyImmediate removes the objects within this frame, before callers rebuild the
            // board.
            foreach (CellItem cellItem in cellItems) {
                if (null != cellItem) {
                    DestroyImmediate(cellItem.gameObject);
                }
            }
            // The list is emptied after the loop because it cannot change while its foreach runs.
            cellItems.Clear();

            //NOTE: ERASE CURRENT CELLS TOO
            for (int i = 0; i < CELL_ITEMS_PER_OBJ; i++) {
                if (null != currentCellItems[i]) {
                    DestroyImmediate(currentCellItems[i].gameObject);
                }
                if (null != nextCellItems[i]) {
                    DestroyImmediate(nextCellItems[i].gameObject);
                }
                // Both slot arrays end up all null, which SetCurrentAndNextCellItems and LoadGrid
                // rely on when deciding which slots to fill.
                currentCellItems[i] = nextCellItems[i] = null;
            }
        }

        /// <summary>
        /// Clears all savings of the game
        /// </summary>
        private void ClearSavedGrid() {
            // Keys and formats match SaveGrid and LoadGrid; a stored state of 0 is STATE.Init and
            // empty strings make LoadGrid skip each item group.
            PlayerPrefs.SetInt("TetrisColor.Grid.state", 0);
            PlayerPrefs.SetInt("TetrisColor.Grid.score", 0);
            PlayerPrefs.SetFloat("TetrisColor.Grid.gameTimeDuration", 0);
            PlayerPrefs.SetFloat("TetrisColor.Grid.delayTime", 0);

            PlayerPrefs.SetString("TetrisColor.Grid.cellItems", string.Empty);
            PlayerPrefs.SetString("TetrisColor.Grid.currentCellItems", string.Empty);
            PlayerPrefs.SetString("TetrisColor.Grid.nextCellItems", string.Empty);
        }

        /// <summary>
        /// Saves all state systems inside the grid
        /// </summary>
        public void SaveGrid() {
            // State is stored as its enum number, so the order of the STATE members is part of the
            // save format.
            PlayerPrefs.SetInt("TetrisColor.Grid.state", (int) state);
            PlayerPrefs.SetInt("TetrisColor.Grid.score", score);
            PlayerPrefs.SetFloat("TetrisColor.Grid.gameTimeDuration", gameTimeDuration);
            PlayerPrefs.SetFloat("TetrisColor.Grid.delayTime", delayTime);

            //NOTE: 1 GENERAL CELL ITEMS GRID
            _str = string.Empty;

            // Grid items are written as type_gridIndex_timer_timerInit joined by colons, e.g. an
            // item of type 3 at index 145 with zero timers becomes 3_145_0_0; null entries are
            // skipped.
            foreach (CellItem cellItem in cellItems) {
                if (null == cellItem) {
                    continue;
                }
                if (string.Empty != _str) {
                    _str += ":";
                }
                _str += (int) cellItem.cellType + "_" + cellItem.gridIndex + "_" + cellItem.timer + "_" + cellItem.timerInit;
            }
            PlayerPrefs.SetString("TetrisColor.Grid.cellItems", _str);
            

            //////////////////////////////////
            //// NOTE: CURRENTS AND NEXTS ////
            //////////////////////////////////

            //NOTE: 2 CURRENT CELL ITEMS GRID
            _str = string.Empty;

            // Currents always produce three entries, the literal null for an empty slot and the
            // slot number appended otherwise, so LoadGrid can return each item to its own slot.
            for (int k = 0; k < CELL_ITEMS_PER_OBJ; k++) {
                if (string.Empty != _str) {
                    _str += ":";
                }
                if (null == currentCellItems[k]) {
                    _str += "null";
                    continue;
                }
                _str += (int)currentCellItems[k].cellType + "_" + currentCellItems[k].gridIndex + "_" + currentCellItems[k].timer + "_" + currentCellItems[k].timerInit + "_" + k;
            }
            PlayerPrefs.SetString("TetrisColor.Grid.currentCellItems", _str);


            //NOTE: 3 NEXT CELL ITEMS GRID
            _str = string.Empty;

            for (int k = 0; k < CELL_ITEMS_PER_OBJ; k++) {
                if (string.Empty != _str) {
                    _str += ":";
                }
                if (null == nextCellItems[k]) {
                    _str += "null";
                    continue;
                }
                // Preview items leave out the grid index because it is always -1, giving
                // type_timer_timerInit_slot.
                _str += (int)nextCellItems[k].cellType + "_" + nextCellItems[k].timer + "_" + nextCellItems[k].timerInit + "_" + k;
            }
            PlayerPrefs.SetString("TetrisColor.Grid.nextCellItems", _str);

            _str = string.Empty;
        }
        /// <summary>
        /// Writes all seven resume keys with values from the caller; SetGameOver uses it to store a
        /// zeroed state with the level's own layout as the grid.
        /// </summary>
        public void SaveGrid(int saveState, int saveScore, float saveGameTime, float saveDelayTime, string saveCells, string saveCurrentCells, string saveNextCells) {
            PlayerPrefs.SetInt("TetrisColor.Grid.state", saveState);
            PlayerPrefs.SetInt("TetrisColor.Grid.score", saveScore);
            PlayerPrefs.SetFloat("TetrisColor.Grid.gameTimeDuration", saveGameTime);
            PlayerPrefs.SetFloat("TetrisColor.Grid.delayTime", saveDelayTime);

            PlayerPrefs.SetString("TetrisColor.Grid.cellItems", saveCells);
            PlayerPrefs.SetString("TetrisColor.Grid.currentCellItems", saveCurrentCells);
            PlayerPrefs.SetString("TetrisColor.Grid.nextCellItems", saveNextCells);
        }

        /// <summary>
        /// Loads current saved grid information
        /// </summary>
        private void LoadGrid() {
            // Clears the board first so loaded items never mix with existing ones.
            ClearGrid();

            //NOTE: 0 INITIALIZING

            state               = (STATE) PlayerPrefs.GetInt("TetrisColor.Grid.state", (int) STATE.Init);
            // showScore starts equal to score so the counter does not roll up from zero after a
            // resume.
            showScore      = score    = PlayerPrefs.GetInt("TetrisColor.Grid.score", 0);
            gameTimeDuration    = PlayerPrefs.GetFloat("TetrisColor.Grid.gameTimeDuration", 0f);
            delayTime           = PlayerPrefs.GetFloat("TetrisColor.Grid.delayTime", 0f);

            //NOTE: 1 GENERAL CELL ITEMS GRID
            _str = PlayerPrefs.GetString("TetrisColor.Grid.cellItems", string.Empty);
            // Each entry must have four underscore-separated fields; unparsable fields fall back
            // to type 1, index -1 and zero timers, so a damaged value still gives an item.
            if (string.Empty != _str) {
                _strArr1 = _str.Split(new char[] { ':' });
                foreach (string s in _strArr1) {
                    _strArr2                    = s.Split(new char[] { '_' });
                    tmpCellItem1                = InstantiateCellItem(GetCellType(int.TryParse(_strArr2[0], out _index) ? _index : 1));
                    tmpCellItem1.gridIndex      = int.TryParse(_strArr2[1], out _index) ? _index : -1;
                    // NOTE: load timer and timer init
                    tmpCellItem1.timer          = float.TryParse(_strArr2[2], out _f) ? _f : 0f;
                    tmpCellItem1.timerInit      = float.TryParse(_strArr2[3], out _f) ? _f : 0f;

                    cellItems.Add(tmpCellItem1);
                }
            }

            //////////////////////////////////
            //// NOTE: CURRENTS AND NEXTS ////
            //////////////////////////////////

            //NOTE: 2 CHECK NULL ONE BY ONE, CURRENT CELL ITEMS GRID
            _str = PlayerPrefs.GetString("TetrisColor.Grid.currentCellItems", string.Empty);
            if (string.Empty != _str) {
                _strArr1 = _str.Split(new char[] { ':' });
                _ii = 0;
                // NOTE: forech 3 items exactly
                foreach (string s in _strArr1) {
                    // _index starts as the loop position, so a null slot is stored by position;
                    // for a real entry it is overwritten by the parsed slot field, with the
                    // position as fallback.
                    _index = _ii;
                    tmpCellItem1 = null;
                    if ("null" != s) {
                        _strArr2                    = s.Split(new char[] { '_' });
                        tmpCellItem1                = InstantiateCellItem(GetCellType(int.TryParse(_strArr2[0], out _index) ? _index : 1));
                        tmpCellItem1.gridIndex      = int.TryParse(_strArr2[1], out _index) ? _index : -1;
                        // NOTE: load timer and timer init
                        tmpCellItem1.timer          = float.TryParse(_strArr2[2], out _f) ? _f : 0f;
                        tmpCellItem1.timerInit      = float.TryParse(_strArr2[3], out _f) ? _f : 0f;
                        _index                      = int.TryParse(_strArr2[4], out _index) ? _index : _ii;
                    }
                    // The saved slot number decides the slot, so entries restore to their own
                    // slots; that number has to be 0, 1 or 2.
                    currentCellItems[_index] = tmpCellItem1;
                    _ii++;
                }
            }

            //NOTE: 3 CHECK NULL ONE BY ONE, NEXT CELL ITEMS GRID
            _str = PlayerPrefs.GetString("TetrisColor.Grid.nextCellItems", string.Empty);
            if (string.Empty != _str) {
                _strArr1 = _str.Split(new char[] { ':' });
                _ii = 0;
                foreach (string s in _strArr1) {
                    _index = _ii;
                    tmpCellItem1 = null;
                    if ("null" != s) {
                        _strArr2 = s.Split(new char[] { '_' });
                        tmpCellItem1                = InstantiateCellItem(GetCellType(int.TryParse(_strArr2[0], out _index) ? _index : 1));
                        // A loaded preview is off the board, so its index is forced to -1 and it
                        // is moved and scaled to the point of its slot.
                        tmpCellItem1.gridIndex      = -1;
                        // NOTE: load timer and timer init
                        tmpCellItem1.timer          = float.TryParse(_strArr2[1], out _f) ? _f : 0f;
                        tmpCellItem1.timerInit      = float.TryParse(_strArr2[2], out _f) ? _f : 0f;
                        _index                      = int.TryParse(_strArr2[3], out _index) ? _index : _ii;
                        tmpCellItem1.transform.position     = new Vector3(nextCellItemPoints[_index].position.x, nextCellItemPoints[_index].position.y, tmpCellItem1.transform.position.z);
                        //NOTE: instantiate tmpCellItem1 position inside, as setting the initial localScale values
                        tmpCellItem1.transform.localScale   = new Vector3(nextCellItemPoints[_index].localScale.x, nextCellItemPoints[_index].localScale.y, tmpCellItem1.transform.localScale.z);
                    }
                    nextCellItems[_index] = tmpCellItem1;
                    _ii++;
                }
            }
        }

        /// <summary>
        /// Builds grid items from a level string in the saved grid format; it only adds to
        /// cellItems, so callers clear the board first. An empty string adds nothing.
        /// </summary>
        private void InitGridCellItems(string gridString) {
            if (string.Empty != gridString) {
                _strArr1 = gridString.Split(new char[] { ':' });
                foreach (string s in _strArr1) {
                    _strArr2                    = s.Split(new char[] { '_' });
                    tmpCellItem1                = InstantiateCellItem(GetCellType(int.TryParse(_strArr2[0], out _index) ? _index : 1));
                    tmpCellItem1.gridIndex      = int.TryParse(_strArr2[1], out _index) ? _index : -1;
                    // NOTE: load timer and timer init
                    tmpCellItem1.timer          = float.TryParse(_strArr2[2], out _f) ? _f : 0f;
                    tmpCellItem1.timerInit      = float.TryParse(_strArr2[3], out _f) ? _f : 0f;

                    cellItems.Add(tmpCellItem1);
                }
            }
        }

        /// <summary>
        /// Sets up the fixed board of tutorial levels 2 to 7: a prebuilt layout, no falling set and
        /// a level-specific preview set. Because every current slot stays null,
        /// MoveDownCurrentCellItems reports the set as landed on the first tick, and the previews
        /// are promoted on the first tick in which no grid item moves.
        /// </summary>
        private void LoadGridLevelFromTwoTillSeven() {
            //NOTE: 0 INITIALIZING

            ClearGrid();

            showScore = score       = 0;
            gameTimeDuration        = 0f;
            delayTime               = 0f;

            //NOTE: MAP THE GRID
            _str                    = "1_113_0_0:2_114_0_0:4_116_0_0:5_117_0_0";
            _str                    += ":5_123_0_0:4_124_0_0:2_126_0_0:1_127_0_0";
            _str                    += ":1_133_0_0:2_134_0_0:4_136_0_0:5_137_0_0";
            _str                    += ":5_143_0_0:4_144_0_0:3_145_0_0:2_146_0_0:1_147_0_0";
            _str                    += ":1_153_0_0:2_154_0_0:3_155_0_0:4_156_0_0:5_157_0_0";
            _str                    += ":5_163_0_0:4_164_0_0:5_165_0_0:2_166_0_0:1_167_0_0";
            _str                    += ":1_173_0_0:2_174_0_0:5_175_0_0:4_176_0_0:5_177_0_0";

            InitGridCellItems(_str);

            //NOTE: DISABLE currents
            _str = "null:null:null";

            // The string is fixed to three nulls, so this loop, the same parser LoadGrid uses,
            // only empties the three current slots.
            if (string.Empty != _str) {
                _strArr1 = _str.Split(new char[] { ':' });
                _ii = 0;
                // NOTE: forech 3 items exactly
                foreach (string s in _strArr1) {
                    _index = _ii;
                    tmpCellItem1 = null;
                    if ("null" != s) {
                        _strArr2 = s.Split(new char[] { '_' });
                        tmpCellItem1 = InstantiateCellItem(GetCellType(int.TryParse(_strArr2[0], out _index) ? _index : 1));
                        tmpCellItem1.gridIndex = int.TryParse(_strArr2[1], out _index) ? _index : -1;
                        // NOTE: load timer and timer init
                        tmpCellItem1.timer = float.TryParse(_strArr2[2], out _f) ? _f : 0f;
                        tmpCellItem1.timerInit = float.TryParse(_strArr2[3], out _f) ? _f : 0f;
                        _index = int.TryParse(_strArr2[4], out _index) ? _index : _ii;
                    }
                    currentCellItems[_index] = tmpCellItem1;
                    _ii++;
                }
            }

            //NOTE: nextCellItems of the tutorial level
            _str = string.Empty;

            // Preview strings use the preview format type_timer_timerInit_slot; for level 3, for
            // instance, slots 0 and 2 get type 2 and slot 1 the Tnt type.
            switch (level) {
                //NOTE: 2 BRICK
                case 2:
                    _str = ((int) CellItem.CELL_TYPE.Brick).ToString();
                    _str = _str + "_0_0_0" + ":" + _str + "_0_0_1" + ":" + _str + "_0_0_2";
                    break;

                //NOTE: 3 TNT
                case 3:
                    _str = ((int) CellItem.CELL_TYPE.Tnt).ToString();
                    _str = "2_0_0_0" + ":" + _str + "_0_0_1" + ":2_0_0_2";
                    break;
                    
                //NOTE: 4 TNT-TIMER
                case 4:
                    _str = ((int) CellItem.CELL_TYPE.TntTimer).ToString();
                    _str = "2_0_0_0" + ":" + _str + "_0_0_1" + ":2_0_0_2";
                    break;

                //NOTE: 5 ELECTRIC
                case 5:
                    _str = ((int) CellItem.CELL_TYPE.Electric).ToString();
                    _str = "3_0_0_0" + ":3_0_0_1" + ":" + _str + "_0_0_2";
                    break;

                //NOTE: 6 ICE
                case 6:
                    _str = ((int) CellItem.CELL_TYPE.Ice).ToString();
                    _str = "3_0_0_0" + ":3_0_0_1" + ":" + _str + "_0_0_2";
                    break;
                
                //NOTE: 7 RANDOM COLORS
                case 7:
                    _str = ((int) CellItem.CELL_TYPE.RandomColor).ToString();
                    _str = "2_0_0_0" + ":" + _str + "_0_0_1" + ":2_0_0_2";

                    break;
                
                default:
                    break;
            }

            // Levels outside 2 to 7 leave the string empty, so no previews are created.
            if (string.Empty != _str) {
                _strArr1        = _str.Split(new char[] { ':' });
                _ii             = 0;
                // NOTE: forech 3 items exactly
                foreach (string s in _strArr1) {
                    _index      = _ii;
                    tmpCellItem1 = null;
                    if ("null" != s) {
                        _strArr2                    = s.Split(new char[] { '_' });
                        tmpCellItem1                = InstantiateCellItem(GetCellType(int.TryParse(_strArr2[0], out _index) ? _index : 1));
                        tmpCellItem1.gridIndex      = -1;
                        // NOTE: load timer and timer init
                        tmpCellItem1.timer          = float.TryParse(_strArr2[1], out _f) ? _f : 0f;
                        tmpCellItem1.timerInit      = float.TryParse(_strArr2[2], out _f) ? _f : 0f;
                        // The fourth field is the preview slot, so position and scale come from
                        // that slot's point.
                        _index                      = int.TryParse(_strArr2[3], out _index) ? _index : _ii;
                        tmpCellItem1.transform.position     = new Vector3(nextCellItemPoints[_index].position.x, nextCellItemPoints[_index].position.y, tmpCellItem1.transform.position.z);
                        //NOTE: instantiate tmpCellItem1 position inside, as setting the initial localScale values
                        tmpCellItem1.transform.localScale   = new Vector3(nextCellItemPoints[_index].localScale.x, nextCellItemPoints[_index].localScale.y, tmpCellItem1.transform.localScale.z);
                    }
                    nextCellItems[_index] = tmpCellItem1;
                    _ii++;
                }
            }

        }

        /// <summary>
        /// Spawns the next falling set. It resets ControlButtons, runs a full CheckGrid, ends the
        /// game if a spawn cell is taken, promotes the previews to currents and then fills the
        /// previews from the random generator or, during a tutorial, from the scripted set chosen
        /// by _stepGenerator.
        /// </summary>
        public void SetCurrentAndNextCellItems() {
            
            // CheckGrid here clears any match formed by the set that has just landed before the
            // new set appears.
            ControlButtons.instance.Init();
            CheckGrid();

            //NOTE: Check if the grid is FULL, let's assume just #CELL_ITEMS_PER_OBJ checkout
            for (int i = 0; i < CELL_ITEMS_PER_OBJ; i++) {
                // Only spawn cells 4, 5 and 6 of the top row are tested, and only against landed
                // items; if one is taken the game ends before a new set is placed.
                if (!IsFreeCellIndexGrid(i + 4)) {
                    // NOTE: the grid is full
                    SetGameOver();
                    return;
                }
            }

            //NOTE: 0 ALWAYS CLEAR THE CURRENTS
            for (int i = 0; i < CELL_ITEMS_PER_OBJ; i++) {
                // Leftover currents are destroyed; normally each slot is already null because
                // every landed item moved into cellItems.
                if (null != currentCellItems[i]) {
                    DestroyImmediate(currentCellItems[i].gameObject);
                    currentCellItems[i] = null;
                }
            }
            
            //NOTE: 1 CURRENT CELL ITEMS GRID CHECEK FOR NULL VALUES
            _flag = true;
            for (int k = 0; k < CELL_ITEMS_PER_OBJ; k++) {
                if (null == nextCellItems[k]) {
                    _flag = false;
                    break;
                }
            }
            // Promotion is all or nothing: one missing preview leaves every current slot empty for
            // the generator to fill. Promoted items take indices 4, 5 and 6 in preview order and
            // the previews are emptied.
            if (_flag) {
                //NOTE: 2 COPY ALL NEXTS TO CURRENTS
                for (int k = 0; k < CELL_ITEMS_PER_OBJ; k++) {
                    currentCellItems[k] = nextCellItems[k];
                    currentCellItems[k].SetInitLocalScale();
                    currentCellItems[k].gridIndex = k + 4;
                    nextCellItems[k] = null;
                }
            }

            // NOTE: normal game mode, !normal game mode for params speed levels or tutorial
            if (!isTutorialGoing) {
                // The generators fill only null current slots, so promoted items are kept and new
                // ones appear only where nothing was promoted.
                GenerateCurrentAndNextCellItems();
            }
            //NOTE: tutorial level 1, each click change generates...
            else if (1 == level) {
                // Each spawn advances _stepGenerator: case 1 creates currents of types 1, 2 and 3,
                // cases 2 to 5 fixed preview patterns. Case 5 does not advance, so its pattern 1,
                // 1, 3 repeats until the tutorial ends.
                switch (_stepGenerator) {
                    case 1:
                        _stepGenerator++;
                        // NOTE: 1 CURRENTS, set current free setted items if null
                        if (null == currentCellItems[0]) {
                            // Created only where the slot is empty, at the spawn indices 4, 5 and
                            // 6.
                            currentCellItems[0] = InstantiateCellItem(GetCellType(1));
                            currentCellItems[0].gridIndex = 4;
                        }
                        if (null == currentCellItems[1]) {
                            currentCellItems[1] = InstantiateCellItem(GetCellType(2));
                            currentCellItems[1].gridIndex = 5;
                        }
                        if (null == currentCellItems[2]) {
                            currentCellItems[2] = InstantiateCellItem(GetCellType(3));
                            currentCellItems[2].gridIndex = 6;
                        }

                        // NOTE: 2 NEXT
                        for (int i = 0; i < CELL_ITEMS_PER_OBJ; i++) {
                            // Previews of types 3, 2 and 3 by slot.
                            nextCellItems[i] = InstantiateCellItem((1 == i) ? GetCellType(2) : GetCellType(3));

                            nextCellItems[i].gridIndex = -1;
                            nextCellItems[i].transform.position = new Vector3(nextCellItemPoints[i].position.x, nextCellItemPoints[i].position.y, nextCellItems[i].transform.position.z);
                            //NOTE: instantiate nextCellItems[i] position inside, as setting the initial localScale values
                            nextCellItems[i].transform.localScale = new Vector3(nextCellItemPoints[i].localScale.x, nextCellItemPoints[i].localScale.y, nextCellItems[i].transform.localScale.z);
                        }
                        break;
                    case 2:
                        _stepGenerator++;
                        for (int i = 0; i < CELL_ITEMS_PER_OBJ; i++) {
                            // Previews of types 1, 3 and 3 by slot.
                            nextCellItems[i] = InstantiateCellItem((0 == i) ? GetCellType(1) : GetCellType(3));

                            nextCellItems[i].gridIndex = -1;
                            nextCellItems[i].transform.position = new Vector3(nextCellItemPoints[i].position.x, nextCellItemPoints[i].position.y, nextCellItems[i].transform.position.z);
                            //NOTE: instantiate nextCellItems[i] position inside, as setting the initial localScale values
                            nextCellItems[i].transform.localScale = new Vector3(nextCellItemPoints[i].localScale.x, nextCellItemPoints[i].localScale.y, nextCellItems[i].transform.localScale.z);
                        }
                        break;
                    case 3:
                        _stepGenerator++;
                        for (int i = 0; i < CELL_ITEMS_PER_OBJ; i++) {
                            // Three previews of type 1.
                            nextCellItems[i] = InstantiateCellItem(GetCellType(1));

                            nextCellItems[i].gridIndex = -1;
                            nextCellItems[i].transform.position = new Vector3(nextCellItemPoints[i].position.x, nextCellItemPoints[i].position.y, nextCellItems[i].transform.position.z);
                            //NOTE: instantiate nextCellItems[i] position inside, as setting the initial localScale values
                            nextCellItems[i].transform.localScale = new Vector3(nextCellItemPoints[i].localScale.x, nextCellItemPoints[i].localScale.y, nextCellItems[i].transform.localScale.z);
                        }
                        break;
                    case 4:
                        _stepGenerator++;
                        for (int i = 0; i < CELL_ITEMS_PER_OBJ; i++) {
                            // Previews of types 2, 3 and 2 by slot.
                            nextCellItems[i]    = InstantiateCellItem((1 == i) ? GetCellType(3) : GetCellType(2));

                            nextCellItems[i].gridIndex = -1;
                            nextCellItems[i].transform.position = new Vector3(nextCellItemPoints[i].position.x, nextCellItemPoints[i].position.y, nextCellItems[i].transform.position.z);
                            //NOTE: instantiate nextCellItems[i] position inside, as setting the initial localScale values
                            nextCellItems[i].transform.localScale = new Vector3(nextCellItemPoints[i].localScale.x, nextCellItemPoints[i].localScale.y, nextCellItems[i].transform.localScale.z);
                        }
                        break;
                    case 5:
                        for (int i = 0; i < CELL_ITEMS_PER_OBJ; i++) {
                            nextCellItems[i]    = InstantiateCellItem((2 == i) ? GetCellType(3) : GetCellType(1));

                            nextCellItems[i].gridIndex = -1;
                            nextCellItems[i].transform.position = new Vector3(nextCellItemPoints[i].position.x, nextCellItemPoints[i].position.y, nextCellItems[i].transform.position.z);
                            //NOTE: instantiate nextCellItems[i] position inside, as setting the initial localScale values
                            nextCellItems[i].transform.localScale = new Vector3(nextCellItemPoints[i].localScale.x, nextCellItemPoints[i].localScale.y, nextCellItems[i].transform.localScale.z);
                        }
                        break;
                }
            }
            //NOTE: Level == 2
            else if (2 == level) {
                // Level 2 gives previews of two bricks and one type-1 item once, then three bricks
                // at every later spawn because case 2 does not advance.
                switch (_stepGenerator) {
                    //NOTE: GENERATE BRICKS INSIDE NEXTS
                    case 1:
                        _stepGenerator++;
                        // NOTE: 1 NEXT
                        for (int i = 0; i < CELL_ITEMS_PER_OBJ; i++) {
                            nextCellItems[i] = InstantiateCellItem((2 == i) ? GetCellType(1) : CellItem.CELL_TYPE.Brick);

                            nextCellItems[i].gridIndex = -1;
                            nextCellItems[i].transform.position = new Vector3(nextCellItemPoints[i].position.x, nextCellItemPoints[i].position.y, nextCellItems[i].transform.position.z);
                            //NOTE: instantiate nextCellItems[i] position inside, as setting the initial localScale values
                            nextCellItems[i].transform.localScale = new Vector3(nextCellItemPoints[i].localScale.x, nextCellItemPoints[i].localScale.y, nextCellItems[i].transform.localScale.z);
                        }
                        break;
                    case 2:
                        // NOTE: 1 NEXT
                        for (int i = 0; i < CELL_ITEMS_PER_OBJ; i++) {
                            nextCellItems[i] = InstantiateCellItem(CellItem.CELL_TYPE.Brick);

                            nextCellItems[i].gridIndex = -1;
                            nextCellItems[i].transform.position = new Vector3(nextCellItemPoints[i].position.x, nextCellItemPoints[i].position.y, nextCellItems[i].transform.position.z);
                            //NOTE: instantiate nextCellItems[i] position inside, as setting the initial localScale values
                            nextCellItems[i].transform.localScale = new Vector3(nextCellItemPoints[i].localScale.x, nextCellItemPoints[i].localScale.y, nextCellItems[i].transform.localScale.z);
                        }
                        break;
                }
            }
            //NOTE: Level >= 3
            else if (3 <= level && level <= 7) {
                // Levels 3 to 7 use random colours for previews while the tutorial runs;
                // Random.Range with ints excludes the upper bound, so Range(0, 5) + 1 gives 1 to
                // 5.
                switch (_stepGenerator) {
                    //NOTE: GENERATE NEXT
                    case 1:
                        for (int i = 0; i < CELL_ITEMS_PER_OBJ; i++) {
                            nextCellItems[i]            = InstantiateCellItem(GetCellType(Random.Range(0, 5) + 1));

                            nextCellItems[i].gridIndex  = -1;
                            nextCellItems[i].transform.position = new Vector3(nextCellItemPoints[i].position.x, nextCellItemPoints[i].position.y, nextCellItems[i].transform.position.z);
                            //NOTE: instantiate nextCellItems[i] position inside, as setting the initial localScale values
                            nextCellItems[i].transform.localScale = new Vector3(nextCellItemPoints[i].localScale.x, nextCellItemPoints[i].localScale.y, nextCellItems[i].transform.localScale.z);

                        }
                        break;
                        default:
                            break;
                }
            }
        }
        /// <summary>
        /// Dispatches by level: level 1 and levels 2 to 7 have their own mixes, and every level
        /// from 8 on uses the full generator.
        /// </summary>
        public void GenerateCurrentAndNextCellItems() {
            //NOTE: Level 1 params generation of the color arrangement
            if (1 == level) {
                _GenerateLevelOne();
                return;
            }
            //NOTE: From Level [2,7], from level 8 belongs to the pack of level 1 that begins from the scratch
            if (2 <= level && level <= 7) {
                _GenerateLevelFromTwoTillSeven();
                return;
            }
            //NOTE: From Level 8 >= , start from the scratch
            _Generate();
        }
        /// <summary>
        /// Fills empty current slots and all three previews with colours 1 to 4 only; kept currents
        /// just get their spawn index i + 4 again.
        /// </summary>
        private void _GenerateLevelOne() {
            for (int i = 0; i < CELL_ITEMS_PER_OBJ; i++) {
                if (null == currentCellItems[i]) {
                    currentCellItems[i] = InstantiateCellItem(GetCellType(Random.Range(0, 4) + 1));
                }
                currentCellItems[i].gridIndex = i + 4;

                nextCellItems[i]    = InstantiateCellItem(GetCellType(Random.Range(0, 4) + 1));
                nextCellItems[i].gridIndex = -1;
                nextCellItems[i].transform.position = new Vector3(nextCellItemPoints[i].position.x, nextCellItemPoints[i].position.y, nextCellItems[i].transform.position.z);
                //NOTE: instantiate nextCellItems[i] position inside, as setting the initial localScale values
                nextCellItems[i].transform.localScale = new Vector3(nextCellItemPoints[i].localScale.x, nextCellItemPoints[i].localScale.y, nextCellItems[i].transform.localScale.z);
            }
        }

        /// <summary>
        /// Generates the arrangement for the levels from 2 till 7
        /// </summary>
        private void _GenerateLevelFromTwoTillSeven() {
            // Picks the special type of the level: brick for 2, then Tnt, TntTimer, Electric, Ice
            // and RandomColor for 3 to 7.
            switch (level) {
                //NOTE: 2 BRICK
                case 2:
                    tmpCellType = CellItem.CELL_TYPE.Brick;
                    break;

                //NOTE: 3 TNT
                case 3:
                    tmpCellType = CellItem.CELL_TYPE.Tnt;
                    break;

                //NOTE: 4 TNT-TIMER
                case 4:
                    tmpCellType = CellItem.CELL_TYPE.TntTimer;
                    break;

                //NOTE: 5 ELECTRIC
                case 5:
                    tmpCellType = CellItem.CELL_TYPE.Electric;
                    break;

                //NOTE: 6 ICE
                case 6:
                    tmpCellType = CellItem.CELL_TYPE.Ice;
                    break;

                //NOTE: 7 RANDOM COLORS
                case 7:
                    tmpCellType = CellItem.CELL_TYPE.RandomColor;
                    break;
            }

            //NOTE: 50% TO BE COLORS
            for (int i = 0; i < CELL_ITEMS_PER_OBJ; i++) {
                if (null == currentCellItems[i]) {

                    // Random.Range(0, 100) > 50 holds for 49 of the 100 outcomes, so from level 3
                    // an item is a colour 1 to 5 a little under half the time and the level's
                    // special type otherwise; level 2 always gets its special type.
                    if (2 < level && Random.Range(0, 100) > 50) {
                        currentCellItems[i] = InstantiateCellItem(GetCellType(Random.Range(0, 5) + 1));
                    } else {
                        currentCellItems[i] = InstantiateCellItem(tmpCellType);
                    }
                }
                currentCellItems[i].gridIndex = i + 4;

                //NOTE: 50% TO BE COLORS
                if (2 < level && Random.Range(0, 100) > 50) {
                    nextCellItems[i] = InstantiateCellItem(GetCellType(Random.Range(0, 5) + 1));
                } else {
                    nextCellItems[i] = InstantiateCellItem(tmpCellType);
                }
                
                nextCellItems[i].gridIndex = -1;
                nextCellItems[i].transform.position = new Vector3(nextCellItemPoints[i].position.x, nextCellItemPoints[i].position.y, nextCellItems[i].transform.position.z);
                //NOTE: instantiate nextCellItems[i] position inside, as setting the initial localScale values
                nextCellItems[i].transform.localScale = new Vector3(nextCellItemPoints[i].localScale.x, nextCellItemPoints[i].localScale.y, nextCellItems[i].transform.localScale.z);

            }
        }

        /// <summary>
        /// Set full random cell items for currents and nexts
        /// level >= 8
        /// </summary>
        private void _Generate() {
            // percent1, from 1 to 100, decides how the previews are made in this call, and
            // percent2, from 1 to 13, is one type that all previews share when they are made
            // alike.
            int percent1 = Random.Range(0, 100) + 1;
            int percent2 = Random.Range(0, 13) + 1; //NOTE: 7 for normal cells, + 6 for special cells

            _flag = false;

            // NOTE: PERCENTS_NOT_THE_SAME% probability as normals and NOT THE SAME [1-7] to be the current
            if (percent1 < PERCENTS_NOT_THE_SAME) {
                _flag = true;
            }
            
            for (int i = 0; i < CELL_ITEMS_PER_OBJ; i++) {
                if (null == currentCellItems[i]) {
                    // NOTE: generate current cell item if it is null

                    //NOTE: generates a brick after a brick
                    if ((i > 0) && currentCellItems[i - 1].cellType == CellItem.CELL_TYPE.Brick) {
                        // A brick in the previous slot forces a brick here, so bricks form a run
                        // that lasts to the last slot. Slot i − 1 is never null at this point
                        // because the earlier iterations filled it.
                        currentCellItems[i] = InstantiateCellItem(CellItem.CELL_TYPE.Brick);
                    }
                    else if (i > 0) {
                        //NOTE: 86% TO BE COLORS
                        if (Random.Range(0, 100) + 1 <= 86 - (72.75f * level / 200f)) {
                            // The colour chance falls with level: 86 − 72.75 × level / 200
                            // compared with a roll of 1 to 100 gives 83% at level 8 (threshold
                            // 83.09), 49% at level 100 and 13% at level 200; colours are types 1
                            // to 7.
                            currentCellItems[i] = InstantiateCellItem(GetCellType(Random.Range(0, 7) + 1));
                        }
                        // NOTE: Special colors according to level
                        else {
                            // The special branch uses GetRandomIntExcept with Brick excluded, so
                            // in these later slots a brick only appears after a brick.
                            currentCellItems[i] = InstantiateCellItem(GetCellType(GetRandomIntExcept((int) CellItem.CELL_TYPE.Brick)));
                        }
                    }
                    // NOTE: FIRST CELL ITEM
                    else {
                        //NOTE: 86% TO BE COLORS
                        if (Random.Range(0, 100) + 1 <= 86 - (72.75f * level / 200f)) {
                            // The first slot has no predecessor; its special branch uses
                            // GetRandomCellType, which may return a brick and so start a run.
                            currentCellItems[i] = InstantiateCellItem(GetCellType(Random.Range(0, 7) + 1));
                        }
                        else {
                            currentCellItems[i] = InstantiateCellItem(GetRandomCellType());
                        }
                    }
                }
                // NOTE: row [last cell of rows - 1, last cell of rows]
                currentCellItems[i].gridIndex = i + 4;


                //NOTE: generates a brick after a brick
                if ((i > 0) && nextCellItems[i - 1].cellType == CellItem.CELL_TYPE.Brick) {
                    // The same brick rule applies to previews; previews are always regenerated,
                    // never kept.
                    nextCellItems[i] = InstantiateCellItem(CellItem.CELL_TYPE.Brick);
                }
                else if (i > 0) {
                    //NOTE: 86% TO BE COLORS
                    if (Random.Range(0, 100) + 1 <= 86 - (72.75f * level / 200f)) {
                        // With _flag set this follows the current-slot rules; without it every
                        // branch gives percent2.
                        nextCellItems[i] = InstantiateCellItem(_flag ? GetCellType(Random.Range(0, 7) + 1) : GetCellType(percent2));
                    }
                    else {
                        nextCellItems[i] = InstantiateCellItem(_flag ? GetCellType(GetRandomIntExcept((int) CellItem.CELL_TYPE.Brick)) : GetCellType(percent2));
                    }
                }
                // NOTE: first item
                else {
                    //NOTE: 86% TO BE COLORS
                    if (Random.Range(0, 100) + 1 <= 86 - (72.75f * level / 200f)) {
                        nextCellItems[i] = InstantiateCellItem(_flag ? GetCellType(Random.Range(0, 7) + 1) : GetCellType(percent2));
                    }
                    else {
                        nextCellItems[i] = InstantiateCellItem(_flag ? GetRandomCellType() : GetCellType(percent2));
                    }
                }
                
                // Previews sit off the board at gridIndex -1 and take the position and scale of
                // their preview point, replacing what InstantiateCellItem set.
                nextCellItems[i].gridIndex = -1;
                nextCellItems[i].transform.position = new Vector3(nextCellItemPoints[i].position.x, nextCellItemPoints[i].position.y, nextCellItems[i].transform.position.z);
                //NOTE: instantiate nextCellItems[i] position inside, as setting the initial localScale values
                nextCellItems[i].transform.localScale = new Vector3(nextCellItemPoints[i].localScale.x, nextCellItemPoints[i].localScale.y, nextCellItems[i].transform.localScale.z);

            }
        }

        /// <summary>
        /// Return a valid cell ID by passing the one that does not want to be returned
        /// </summary>
        /// <param name="exceptInt"></param>
        /// <returns></returns>
        public int GetRandomIntExcept(int exceptInt) {
            // The candidate pool is 1 to 13 when the special roll passes and 1 to 7 otherwise. The
            // roll Random.Range(0, 100) > 80 − 70 × level / 200 passes for 22 of 100 outcomes at
            // level 8 (threshold 77.2) and for 89 at level 200 (threshold 10).
            tmpIntList.Clear();
            // NOTE: 20% ACCORDING TO LEVEL params for Special Cells if it is the case
            if (Random.Range(0, 100) > 80 - (70 * level / 200f)) {
                for (int i = 1; i <= 13; i++) {
                    tmpIntList.Add(i);
                }
            } else {
                for (int i = 1; i <= 7; i++) {
                    tmpIntList.Add(i);
                }
            }

            // Only the first match is removed and the loop breaks at once, so the list is not
            // enumerated after it changes; if exceptInt is not in the pool nothing is removed.
            foreach (int e in tmpIntList) {
                if (e == exceptInt) {
                    tmpIntList.Remove(e);
                    break;
                }
            }

            // The pool is never empty here, since at most one of at least seven values was
            // removed.
            return tmpIntList[Random.Range(0, tmpIntList.Count)];
        }

        /// <summary>
        /// Same level-dependent pool as GetRandomIntExcept, with every listed value removed instead
        /// of one.
        /// </summary>
        public int GetRandomIntExcepts(List<int> exceptInts) {
            tmpIntList.Clear();
            // NOTE: 20% ACCORDING TO LEVEL params for Special Cells if it is the case
            if (Random.Range(0, 100) > 80 - (70 * level / 200f)) {
                for (int i = 1; i <= 13; i++) {
                    tmpIntList.Add(i);
                }
            }
            else {
                for (int i = 1; i <= 7; i++) {
                    tmpIntList.Add(i);
                }
            }

            foreach (int intVal in exceptInts) {
                if (tmpIntList.Contains(intVal)) {
                    tmpIntList.Remove(intVal);
                }
            }
            return tmpIntList[Random.Range(0, tmpIntList.Count)];
        }

        /// <summary>
        /// Same level-dependent roll as GetRandomIntExcept: a pass draws any of types 1 to 13, a
        /// fail a colour from 1 to 7.
        /// </summary>
        public CellItem.CELL_TYPE GetRandomCellType() {
            // NOTE: 20% ACCORDING TO LEVEL params for Special Cells if it is the case
            if (Random.Range(0, 100) > 80 - (70 * level / 200f)) {
                return GetCellType(Random.Range(0, 13) + 1);
            }
            return GetCellType(Random.Range(0, 7) + 1);
        }

        /// <summary>
        /// Casts without a range check; a number with no named member still casts, and
        /// GetCellItemByCellType then falls back to the blue prefab.
        /// </summary>
        public CellItem.CELL_TYPE GetCellType(int indx) {
            return (CellItem.CELL_TYPE) indx;
        }

        public CellItem GetCellItemByCellType(CellItem.CELL_TYPE cellType) {
            // Maps each type to its prefab field; any other value reaches the default and yields
            // the blue prefab.
            switch (cellType) {
                //NOTE: 1 NORMALs

                case CellItem.CELL_TYPE.Blue:
                    return cellItemBluePrefab;
                case CellItem.CELL_TYPE.Green:
                    return cellItemGreenPrefab;
                case CellItem.CELL_TYPE.Lblue:
                    return cellItemLbluePrefab;
                case CellItem.CELL_TYPE.Magenta:
                    return cellItemMagentaPrefab;
                case CellItem.CELL_TYPE.Orange:
                    return cellItemOrangePrefab;
                case CellItem.CELL_TYPE.Red:
                    return cellItemRedPrefab;
                case CellItem.CELL_TYPE.Yellow:
                    return cellItemYellowPrefab;

                //NOTE: 2 || 3 TNT

                case CellItem.CELL_TYPE.Tnt:
                    return cellItemTntPrefab;

                //NOTE: 4 Bricks for TETRIS

                case CellItem.CELL_TYPE.Brick:
                    return cellItemBrickPrefab;

                //NOTE: 5 TNT-TIMERS

                case CellItem.CELL_TYPE.TntTimer:
                    return cellItemTntTimerPrefab;

                //NOTE: 6 ELECTRIC

                case CellItem.CELL_TYPE.Electric:
                    return cellItemElectricPrefab;

                //NOTE: 7 RANDOM COLORS

                case CellItem.CELL_TYPE.RandomColor:
                    return cellItemRandomColorPrefab;

                //NOTE: 8 ICE

                case CellItem.CELL_TYPE.Ice:
                    return cellItemIcePrefab;

                //NOTE: 9 OBSTACLE

                case CellItem.CELL_TYPE.Obstacle:
                    return cellItemObstaclePrefab;

                default:
                    return cellItemBluePrefab;
            }
        }

        /// <summary>
        /// Clones the prefab of the type under the grid's parent, strips the "(Clone)" suffix Unity
        /// appends to the name, puts it at the middle preview point and scales it to one cell.
        /// Callers that need another place set position and scale afterwards.
        /// </summary>
        public CellItem InstantiateCellItem(CellItem.CELL_TYPE cellType) {
            CellItem ci = GetCellItemByCellType(cellType);
            ci = Instantiate(ci);
            ci.transform.parent = transform.parent;
            ci.name = ci.name.Replace("(Clone)", string.Empty);

            // NOTE: first set position, then localscale
            ci.transform.position = nextCellItemPoints[1].position;

            // Uses the cell size as x and y scale and 0.1 as z.
            ci.transform.localScale = new Vector3(cellWidth, cellHeight, 0.1f);
            return ci;
        }

        /// <summary>
        /// Updates the game according to its state
        /// </summary>
        void Update() {
            // Lerp with t = 3.7 / (score − showScore) moves showScore 3.7 further each frame,
            // which the int cast truncates to 3: from 0 towards 100 it reads 3, 6, 9 and so on.
            // Once the gap is 3 or less t reaches 1 and it snaps to score; with no gap the float
            // division gives infinity, which Lerp clamps to 1.
            showScore = (int) Mathf.Lerp(showScore, score, 3.7f / (score - showScore));

            // Only the running state moves the board; Init becomes Running on its first frame, and
            // Paused and GameOver do nothing.
            switch (state) {

                //NOTE: 0 INIT
                case STATE.Init:
                    UpdateInit();
                    break;

                //NOTE: 1 RUNNING
                case STATE.Running:
                    UpdateRunning();
                    break;

                //NOTE: 2 PAUSED
                case STATE.Paused:
                    UpdatePaused();
                    break;

                //NOTE: 3 GAME OVER
                case STATE.GameOver:
                    UpdateGameOver();
                    break;

                //NOTE: 4 LEVEL CONSTRUCTOR
                case STATE.LevelConstructor:
                    LevelConstructorUpdate();
                    break;

            }
        }

        /// <summary>
        /// KEEP: Not used anymore
        /// Used to Generate Grid Cells and Obstacles from,to automatically
        /// </summary>
        public void GenerateFromTo() {
            // For each level from 23 to 200 it builds random layouts and recolours them a random
            // 11 to 16 times each, then stores the board under that level number; each
            // GenerateCellsConstructor call starts from a cleared board, so only its last layout
            // is kept.
            for (int ll = 23; ll <= 200; ll++) {
                //NOTE: number of to be added cells
                _tmpInt = Random.Range(11, 17);
                for (int jj = 0; jj < _tmpInt; jj++) {
                    GenerateCellsConstructor();
                }

                _tmpInt = Random.Range(11, 17);
                for (int ii = 0; ii < _tmpInt; ii++) {
                    RandomCellsConstructor();
                }
                
                loadLevelNumber = ll;
                SaveGridConstructor();
            }
        }
        /// <summary>
        /// Fills levels 27 to 200 by copying the stored string of a random level from 8 to 26 and
        /// saving the XML data after each copy; an empty source string skips that level.
        /// </summary>
        public void CopyObstaclesFromTo() {
            int minLevelCopy = 8,
                maxLevelCopt = 26;

            for (int ll = maxLevelCopt + 1; ll <= 200; ll++) {
                _tmpInt = Random.Range(minLevelCopy, maxLevelCopt + 1);
                _str = LibXML.GameStateData.instance.GetLevelString(_tmpInt);
                if (string.Empty != _str) {
                    //NOTE: ADD the level to XML
                    LibXML.GameStateData.instance.ManageData(ll, _str, false);
                    LibXML.GameStateData.instance.SaveData();
                }
            }
            ScoreFlash.Instance.PushLocal("Level[from, to] = [" + maxLevelCopt + ", 200]");
            ScoreFlash.Instance.PushLocal("RANDOM OBSTACLES FINISHED successfully !");
        }

        /// <summary>
        /// Serialises cellItems in the same type_index_timer_timerInit format as SaveGrid and
        /// stores it as the level data under loadLevelNumber, then calls SaveData.
        /// </summary>
        private void SaveGridConstructor() {
            //NOTE: 1 GENERAL CELL ITEMS GRID
            _str = string.Empty;

            foreach (CellItem cellItem in cellItems) {
                if (null == cellItem) {
                    continue;
                }
                if (string.Empty != _str) {
                    _str += ":";
                }
                _str += (int)cellItem.cellType + "_" + cellItem.gridIndex + "_" + cellItem.timer + "_" + cellItem.timerInit;
            }

            //NOTE: ADD the level to XML
            LibXML.GameStateData.instance.ManageData(loadLevelNumber, _str, false);
            LibXML.GameStateData.instance.SaveData();
        }

        /// <summary>
        /// Collects the obstacles first and removes them in a second pass, since removing from
        /// cellItems inside its own foreach would throw.
        /// </summary>
        private void DeleteObstaclesFromGridConstructor() {
            _tmpCells.Clear();
            //NOTE: remove all ObstacleCells for generating purposes
            foreach (CellItem ci in cellItems) {
                if (null != ci && CellItem.CELL_TYPE.Obstacle == ci.cellType) {
                    _tmpCells.Add(ci);
                }
            }
            
            foreach (CellItem ci in _tmpCells) {
                if (null != ci) {
                    cellItems.Remove(ci);
                    DestroyImmediate(ci.gameObject);
                }
            }
            //NOTE: tenemos que hacerlo por separado por q podria sobreescribir dentro
            _tmpCells.Clear();
        }

        /// <summary>
        /// Replaces every grid item with a new random colour from 1 to 7 at the same index, built
        /// in _tmpCells first; the old objects are then destroyed and cellItems takes the new list.
        /// </summary>
        private void RandomCellsConstructor() {
            foreach (CellItem ci in _tmpCells) {
                if (null != ci) {
                    DestroyImmediate(ci.gameObject);
                }
            }
            _tmpCells.Clear();
            
            //NOTE: create a new ones random
            foreach (CellItem ci in cellItems) {
                cellItem                    = GetCellItemByCellType((CellItem.CELL_TYPE) (Random.Range(0, 7) + 1));
                cellItem                    = Instantiate(cellItem);
                cellItem.gridIndex          = ci.gridIndex;
                cellItem.transform.parent   = transform.parent;
                cellItem.name               = cellItem.name.Replace("(Clone)", string.Empty);
                cellItem.transform.position = cells[cellItem.gridIndex];
                cellItem.transform.localScale = new Vector3(cellWidth, cellHeight, 0.1f);

                //NOTE: at the end to be sure the object was instantiated successfully
                _tmpCells.Add(cellItem);
            }


            //NOTE: clear cellItems
            foreach (CellItem ci in cellItems) {
                if (null != ci) {
                    DestroyImmediate(ci.gameObject);
                }
            }
            cellItems.Clear();
            cellItems.AddRange(_tmpCells);
        }

        /// <summary>
        /// Builds a random layout on a cleared board: 50 to 69 colour items at distinct indices
        /// from 91 to 179, which with 10 columns lies between row 9 and row 17.
        /// </summary>
        private void GenerateCellsConstructor() {
            ClearGrid();

            tmpIntList.Clear();
            //NOTE: init candidates
            for (int i = 91; i < 180; i++) {
                tmpIntList.Add(i);
            }

            _tmpInt = Random.Range(50, 70);

            for (int i = 0; i < _tmpInt; i++) {
                cellItem                    = GetCellItemByCellType((CellItem.CELL_TYPE)(Random.Range(0, 7) + 1));
                cellItem = Instantiate(cellItem);
                //NOTE: get index of candidates
                _iMin                       = Random.Range(0, tmpIntList.Count);
                cellItem.gridIndex          = tmpIntList[_iMin];
                //NOTE: avoid use it again!
                tmpIntList.RemoveAt(_iMin);

                                    
                cellItem.transform.parent   = transform.parent;
                cellItem.name               = cellItem.name.Replace("(Clone)", string.Empty);
                cellItem.transform.position = cells[cellItem.gridIndex];
                cellItem.transform.localScale = new Vector3(cellWidth, cellHeight, 0.1f);


                cellItems.Add(cellItem);
            }
        }

        /// <summary>
        /// Loads from the XML level data when loadLevelNumber is positive and has a string,
        /// otherwise parses loadLevelString. Parsing stops at the first entry with fewer than four
        /// fields, keeping the items already built and skipping the success message.
        /// </summary>
        public void LoadLevelConstructor() {
            ClearGrid();

            //NOTE: method l
            _str = LibXML.GameStateData.instance.GetLevelString(loadLevelNumber);
            if (loadLevelNumber > 0 && _str != string.Empty) {                
                _strArr1 = _str.Split(new char[] { ':' });
            }
            //NOTE: method 2
            else {
                _strArr1 = loadLevelString.Split(new char[] { ':' });
            }

            foreach (string s in _strArr1) {
                _strArr2 = s.Split(new char[] { '_' });
                if (_strArr2.Length < 4) {
                    return;
                }
                tmpCellItem1                    = InstantiateCellItem(GetCellType(int.TryParse(_strArr2[0], out _index) ? _index : 1));
                tmpCellItem1.gridIndex          = int.TryParse(_strArr2[1], out _index) ? _index : -1;
                // NOTE: load timer and timer init
                tmpCellItem1.timer              = float.TryParse(_strArr2[2], out _f) ? _f : 0f;
                tmpCellItem1.timerInit          = float.TryParse(_strArr2[3], out _f) ? _f : 0f;

                cellItems.Add(tmpCellItem1);
            }            
            ScoreFlash.Instance.PushLocal("Grid LOADED successfully !");

        }

        /// <summary>
        /// The flags act as one-shot buttons: each is reset as it fires and only one action runs
        /// per frame, in the order clear, save, randomise, generate, remove obstacles, load. Saving
        /// also needs a positive loadLevelNumber. With no flag set, a released touch or mouse click
        /// edits one cell.
        /// </summary>
        public void LevelConstructorUpdate() {


            if (clearGrid) {
                clearGrid = false;
                ClearGrid();
                ScoreFlash.Instance.PushLocal("Grid CLEARED successfully !");
                return;
            }
            if (saveGrid && loadLevelNumber > 0) {
                saveGrid = false;
                SaveGridConstructor();
                ScoreFlash.Instance.PushLocal("Grid SAVED successfully !");
                return;
            }
            if (randomCells) {
                randomCells = false;
                RandomCellsConstructor();
                ScoreFlash.Instance.PushLocal("Grid RANDOMIZED successfully !");
                return;
            }
            if (generateCells) {
                generateCells = false;
                GenerateCellsConstructor();
                ScoreFlash.Instance.PushLocal("Grid GENERATED successfully !");
                return;
            }
            if (deleteObstaclesMode) {
                deleteObstaclesMode = false;
                DeleteObstaclesFromGridConstructor();
                ScoreFlash.Instance.PushLocal("Obstacles REMOVED successfully !");
                return;
            }

            // The touch search needs every cell centre, so editing waits until InitAwake has built
            // the full list.
            if (null == cells || cells.Count < cols * rows) {
                return;
            }

            _str = LibXML.GameStateData.instance.GetLevelString(loadLevelNumber);

            // && binds tighter than ||, so this reads (loadLevel and a stored string for a
            // positive number) or (loadLevel and a non-empty loadLevelString).
            if (
                 //NOTE: MODE 1
                loadLevel && loadLevelNumber > 0 && _str != string.Empty
                //NOTE: MODE 2
                || loadLevel && loadLevelString != string.Empty
                ) {
                    loadLevel = false;
                    LoadLevelConstructor();
                    return;
            }


            //NOTE: VERIFY ANDROID TOUCH
            if (Input.touchCount > 0) {
                // Only the end of the first touch counts; any other touch phase ends the frame, so
                // a held finger never reaches the mouse check.
                if (Input.GetTouch(0).phase.Equals(TouchPhase.Ended)) {
                    _vec3 = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
                } else {
                    return;
                }
            }
            //NOTE: VERIFY MOUSE TOUCH
            else if (Input.GetMouseButtonUp(0)) {
                _vec3 = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            }

            //NOTE: not a touch
            else {
                return;
            }

            //NOTE: outside of the grid
            if (_vec3.x < upperLeftPoint.position.x || _vec3.x > lowerRightPoint.position.x) {
                // Points left or right of the board are ignored; the next test does the same above
                // and below, with y growing upwards.
                return;
            }
            //NOTE: outside of the grid
            if (_vec3.y > upperLeftPoint.position.y || _vec3.y < lowerRightPoint.position.y) {
                return;
            }

            // NOTE: seat and find the distance of the cell
            _min    = 100f;
            // Linear nearest-centre search on x and y only; _iMin stays -1 only if every centre is
            // 100 units or more away.
            _iMin   = -1;
            for (int i = 0; i < cells.Count; i++) {
                _vec3_2 = cells[i];
                _dist = Vector2.Distance(new Vector2(_vec3_2.x, _vec3_2.y), new Vector2(_vec3.x, _vec3.y));
                
                if (_dist < _min) {
                    _min = _dist;
                    _iMin = i;
                }
            }

            if (_iMin < 0) {
                return;
            }

            _countMin = 0;
            //NOTE: nothing to be added
            if (null != cellItems) {
                // Looks for an item already on the touched cell. Its type number is kept for the
                // colour cycle; it is removed and destroyed unless obstacle mode is on without
                // delete mode. The loop breaks right after Remove, so the changed list is not
                // enumerated further.
                foreach (CellItem ci in cellItems) {
                    if (ci.gridIndex != _iMin) {
                        continue;
                    }

                    _countMin = (int) ci.cellType;
                    //NOTE: if the touched grid cell already has a cell, destroy it
                    if (deleteCellItemMode || !setObstaclesMode) {
                        cellItems.Remove(ci);
                        DestroyImmediate(ci.gameObject);
                    }
                    break;
                }
            }

            // Delete mode stops after the removal, so a touch in that mode only erases.
            if (deleteCellItemMode) {
                return;
            }

            // In obstacle mode the new item is an obstacle; otherwise the type cycles by (old + 1)
            // % 7 + 1: an empty cell (0) gives 2, type 1 gives 3, type 5 gives 7, type 6 gives 1
            // and type 7 gives 2.
            _countMin = (setObstaclesMode) ? ((int) CellItem.CELL_TYPE.Obstacle) : ((_countMin + 1) % 7 + 1);

            //NOTE: init a cell touched
            cellItem                        = GetCellItemByCellType((CellItem.CELL_TYPE) _countMin);
            cellItem = Instantiate(cellItem);
            cellItem.gridIndex              = _iMin;
            cellItem.transform.parent       = transform.parent;
            cellItem.name                   = cellItem.name.Replace("(Clone)", string.Empty);
            // Constructor items go straight to their cell centre, unlike the preview position
            // InstantiateCellItem uses.
            cellItem.transform.position     = cells[_iMin];
            cellItem.transform.localScale   = new Vector3(cellWidth, cellHeight, 0.1f);

            cellItems.Add(cellItem);
        }

        /// <summary>
        /// Draws the texts of the game
        /// </summary>
        void LateUpdate() {
            // Each label is queued twice each frame, a black copy and a white copy offset by 0.11
            // units.
            UpdateLevelText();
            UpdateNextText();
            UpdateScoreText();
        }
        void UpdateInit() {
            // The Init state lasts a single frame, after which movement ticks begin.
            state = STATE.Running;
        }
        void UpdateRunning() {
            // Counted only while running, so paused time is not included; SaveGrid stores it for a
            // resume.
            gameTimeDuration += Time.deltaTime;
            minutes = (int) Mathf.Abs(gameTimeDuration / 60);
            seconds = (int) (gameTimeDuration % 60);

            delayTime += Time.deltaTime;
            // One movement tick every delayMovement seconds, about 1.5 ticks a second at 0.675;
            // delayTime restarts at zero instead of keeping the remainder.
            if (delayTime >= delayMovement) {
                delayTime = 0f;

                //NOTE: 0 CHECK GRID FOR MOVE
                //NOTE: 1 IF !MoveDownGridCellItems, generates a new current cell items set
                if (!MoveDownGridCellItems() && _setCurrentAndNextCellItems) {
                    // The grid gravity step always runs, since it is evaluated before the &&. A
                    // new set spawns only on a tick where no grid item moved and the previous set
                    // had fully landed; otherwise the falling set steps down and the board is
                    // checked.
                    _setCurrentAndNextCellItems = false;
                    SetCurrentAndNextCellItems();
                }
                else {
                    //NOTE: 2 CHECK CURRENT IF CAN MOVE
                    MoveDownCurrentCellItems();
                    //NOTE: 3 CHECK GRID ITEMS
                    CheckGrid();
                }
            }
        }
        void UpdatePaused() {

        }
        void UpdateGameOver() {

        }

        /// <summary>
        /// Draws the level text with its shadow
        /// </summary>
        private void UpdateLevelText() {
            // Both copies use MiddleLeft alignment at levelPoint; the white one is queued second,
            // shifted up and to the right.
            UpdateText("Level: " + level, levelPoint.position, TextAnchor.MiddleLeft, textSize, Color.black);
            _v31 = levelPoint.position;
            _v31.x += 0.11f;
            _v31.y += 0.11f;
            UpdateText("Level: " + level, _v31, TextAnchor.MiddleLeft, textSize, Color.white);
        }
        private void UpdateNextText() {
            
            // The Next label sits half a cell width above the middle preview point; its white copy
            // is shifted only upwards.
            _v31 = nextCellItemPoints[1].position;
            _v31.y += 0.5f * cellWidth;
            UpdateText("Next", _v31, TextAnchor.MiddleCenter, textSize + 5, Color.black);
            _v31.y += 0.11f;
            UpdateText("Next", _v31, TextAnchor.MiddleCenter, textSize + 5, Color.white);
        }
        private void UpdateScoreText() {
            // Shows the rolling showScore rather than score, with the target on a second line.
            UpdateText("Score: " + showScore + "\nTask: " + targetScore, scorePoint.position, TextAnchor.MiddleRight, textSize, Color.black);
            _v31 = scorePoint.position;
            _v31.x += 0.11f;
            _v31.y += 0.11f;
            UpdateText("Score: " + showScore + "\nTask: " + targetScore, _v31, TextAnchor.MiddleRight, textSize, Color.white);
        }

        /// <summary>
        /// Ends the current run of equal neighbours: a run of three or more is queued for deletion
        /// and a laser is drawn from its first to its last item, shorter runs are dropped. Line
        /// scans call it at every break and at every line start.
        /// </summary>
        private void ClearTmpList() {
            //NOTE: at least three in a raw
            if (tmpList.Count >= 3) {

                //NOTE: ADD ALL TO LIST DELETE CELLS
                listDeleteCells.AddRange(tmpList);

                //NOTE: laser effect
                GameObject go           = Instantiate(laserPrefab);
                go.transform.position   = tmpList[0].transform.position;

                EffectSettings es = go.GetComponent<EffectSettings>();
                // A new target object is made for each laser and destroyed 0.1 seconds after the
                // laser.
                es.Target = new GameObject("LASER TARGET");
                es.Target.transform.position = tmpList[tmpList.Count - 1].transform.position;

                LineRenderer lineRenderer = go.GetComponentInChildren<LineRenderer>();
                lineRenderer.useWorldSpace = true;
                lineRenderer.castShadows = false;
                lineRenderer.receiveShadows = false;
                // Both ends use laserWidth, clamped in Init.
                lineRenderer.SetWidth(laserWidth, laserWidth);
                lineRenderer.SetPosition(0, tmpList[0].transform.position);
                lineRenderer.SetPosition(1, tmpList[tmpList.Count - 1].transform.position);

                // The laser lasts laserDurationInSeconds, the same delay CheckGridDeleteItems
                // gives each deleted object.
                Destroy(go, laserDurationInSeconds);
                Destroy(es.Target, laserDurationInSeconds + .1f);
            }

            tmpList.Clear();
        }

        /// <summary>
        /// Appends one label to five parallel lists of the text tool; every call adds one entry to
        /// each, so index k in all five lists describes the same label.
        /// </summary>
        private void UpdateText(string text, Vector3 pos, TextAnchor alignment, int size, Color color) {
            CylaLia.TextTool.instance.labels.Add(text);
            CylaLia.TextTool.instance.positions.Add(new Vector2(pos.x, pos.y));
            CylaLia.TextTool.instance.alignments.Add(alignment);
            CylaLia.TextTool.instance.fontSizes.Add(size);
            CylaLia.TextTool.instance.colors.Add(color);
        }

        /// <summary>
        /// Queues each landed Tnt, and each TntTimer whose timer is at most 0.5, with its up to
        /// eight neighbours. Obstacles and items not on their target cell are left out, and
        /// Contains keeps each item queued once.
        /// </summary>
        public void CheckGridTnts() {
            for (int i = 0; i < rows; i++) {
                for (int c = 0; c < cols; c++) {
                    tmpCellItem1 = GetCellItemByIndex(i * cols + c);
                    if (null == tmpCellItem1) {
                        continue;
                    }

                    if (
                        tmpCellItem1.cellType == CellItem.CELL_TYPE.Tnt ||
                       (tmpCellItem1.cellType == CellItem.CELL_TYPE.TntTimer && tmpCellItem1.timer <= .5f)
                        ) {
                        // A Tnt not yet on its target cell is skipped and checked again on a later
                        // pass.
                        if (!tmpCellItem1.isOnTargetGridCell) {
                            continue;
                        }
                        //NOTE: add the tnt current item on target
                        if (!listDeleteCells.Contains(tmpCellItem1)) {
                            listDeleteCells.Add(tmpCellItem1);
                        }

                        // Rows need no guard: an index above the top or below the bottom lies
                        // outside 0 to cells.Count − 1 and GetCellItemByIndex returns null for it.
                        // Columns need the c + 1 < cols and c > 0 guards, since index ± 1 would
                        // otherwise wrap into the neighbouring row.
                        tmpCellItem2 = GetCellItemByIndex((i - 1) * cols + c);
                        if (null != tmpCellItem2 && tmpCellItem2.cellType != CellItem.CELL_TYPE.Obstacle && !listDeleteCells.Contains(tmpCellItem2) && tmpCellItem2.isOnTargetGridCell) {
                            listDeleteCells.Add(tmpCellItem2);
                        }

                        if (c + 1 < cols) {
                            tmpCellItem2 = GetCellItemByIndex((i - 1) * cols + c + 1);
                            if (null != tmpCellItem2 && tmpCellItem2.cellType != CellItem.CELL_TYPE.Obstacle && !listDeleteCells.Contains(tmpCellItem2) && tmpCellItem2.isOnTargetGridCell) {
                                listDeleteCells.Add(tmpCellItem2);
                            }
                        }

                        if (c + 1 < cols) {
                            tmpCellItem2 = GetCellItemByIndex(i * cols + c + 1);
                            if (null != tmpCellItem2 && tmpCellItem2.cellType != CellItem.CELL_TYPE.Obstacle && !listDeleteCells.Contains(tmpCellItem2) && tmpCellItem2.isOnTargetGridCell) {
                                listDeleteCells.Add(tmpCellItem2);
                            }
                        }

                        if (c + 1 < cols) {
                            tmpCellItem2 = GetCellItemByIndex((i + 1) * cols + c + 1);
                            if (null != tmpCellItem2 && tmpCellItem2.cellType != CellItem.CELL_TYPE.Obstacle && !listDeleteCells.Contains(tmpCellItem2) && tmpCellItem2.isOnTargetGridCell) {
                                listDeleteCells.Add(tmpCellItem2);
                            }
                        }

                        tmpCellItem2 = GetCellItemByIndex((i + 1) * cols + c);
                        if (null != tmpCellItem2 && tmpCellItem2.cellType != CellItem.CELL_TYPE.Obstacle && !listDeleteCells.Contains(tmpCellItem2) && tmpCellItem2.isOnTargetGridCell) {
                            listDeleteCells.Add(tmpCellItem2);
                        }

                        if (c > 0) {
                            tmpCellItem2 = GetCellItemByIndex((i + 1) * cols + c - 1);
                            if (null != tmpCellItem2 && tmpCellItem2.cellType != CellItem.CELL_TYPE.Obstacle && !listDeleteCells.Contains(tmpCellItem2) && tmpCellItem2.isOnTargetGridCell) {
                                listDeleteCells.Add(tmpCellItem2);
                            }
                        }
                        if (c > 0) {
                            tmpCellItem2 = GetCellItemByIndex(i * cols + c - 1);
                            if (null != tmpCellItem2 && tmpCellItem2.cellType != CellItem.CELL_TYPE.Obstacle && !listDeleteCells.Contains(tmpCellItem2) && tmpCellItem2.isOnTargetGridCell) {
                                listDeleteCells.Add(tmpCellItem2);
                            }
                        }
                        if (c > 0) {
                            tmpCellItem2 = GetCellItemByIndex((i - 1) * cols + c - 1);
                            if (null != tmpCellItem2 && tmpCellItem2.cellType != CellItem.CELL_TYPE.Obstacle && !listDeleteCells.Contains(tmpCellItem2) && tmpCellItem2.isOnTargetGridCell) {
                                listDeleteCells.Add(tmpCellItem2);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every landed brick is queued. A brick with a non-obstacle landed item right below also
        /// queues that item; a second brick directly above extends this to the item two rows below,
        /// and a third brick to the item three rows below.
        /// </summary>
        public void CheckGridBricks() {
            for (int i = 0; i < rows; i++) {
                for (int c = 0; c < cols; c++) {
                    tmpCellItem1 = GetCellItemByIndex(i * cols + c);
                    if (null != tmpCellItem1 && tmpCellItem1.cellType == CellItem.CELL_TYPE.Brick && tmpCellItem1.isOnTargetGridCell && !listDeleteCells.Contains(tmpCellItem1)) {
                        listDeleteCells.Add(tmpCellItem1);
                    }
                    tmpCellItem2 = GetCellItemByIndex((i + 1) * cols + c);
                    // This reuses tmpCellItem1 from cell (i, c); the nested tests below overwrite
                    // it with the bricks above.
                    if (null != tmpCellItem1 && tmpCellItem1.cellType == CellItem.CELL_TYPE.Brick && tmpCellItem1.isOnTargetGridCell && null != tmpCellItem2 && tmpCellItem2.cellType != CellItem.CELL_TYPE.Obstacle && tmpCellItem2.isOnTargetGridCell) {
                        if (!listDeleteCells.Contains(tmpCellItem2)) {
                            listDeleteCells.Add(tmpCellItem2);
                        }

                        // The cell above is tested as a second brick only when the first brick has
                        // something below to clear.
                        tmpCellItem1 = GetCellItemByIndex((i - 1) * cols + c);
                        if (null != tmpCellItem1 && tmpCellItem1.cellType == CellItem.CELL_TYPE.Brick && tmpCellItem1.isOnTargetGridCell && !listDeleteCells.Contains(tmpCellItem1)) {
                            listDeleteCells.Add(tmpCellItem1);
                        }
                        tmpCellItem2 = GetCellItemByIndex((i + 2) * cols + c);
                        if (null != tmpCellItem1 && tmpCellItem1.cellType == CellItem.CELL_TYPE.Brick && tmpCellItem1.isOnTargetGridCell && null != tmpCellItem2 && tmpCellItem2.cellType != CellItem.CELL_TYPE.Obstacle && tmpCellItem2.isOnTargetGridCell) {
                            if (!listDeleteCells.Contains(tmpCellItem2)) {
                                listDeleteCells.Add(tmpCellItem2);
                            }

                            // The third brick is tested only when the second one also had an item
                            // below it to clear.
                            tmpCellItem1 = GetCellItemByIndex((i - 2) * cols + c);
                            if (null != tmpCellItem1 && tmpCellItem1.cellType == CellItem.CELL_TYPE.Brick && tmpCellItem1.isOnTargetGridCell && !listDeleteCells.Contains(tmpCellItem1)) {
                                listDeleteCells.Add(tmpCellItem1);
                            }
                            tmpCellItem2 = GetCellItemByIndex((i + 3) * cols + c);
                            if (null != tmpCellItem1 && tmpCellItem1.cellType == CellItem.CELL_TYPE.Brick && tmpCellItem1.isOnTargetGridCell && null != tmpCellItem2 && tmpCellItem2.cellType != CellItem.CELL_TYPE.Obstacle && tmpCellItem2.isOnTargetGridCell && !listDeleteCells.Contains(tmpCellItem2)) {
                                listDeleteCells.Add(tmpCellItem2);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks each row pairwise: two adjacent landed items of the same type numbered below 8
        /// extend the run, any other pair closes it through ClearTmpList. For A A A B the pairs are
        /// AA, AA, AB, so the third pair flushes a run of three.
        /// </summary>
        public void CheckGridHorizonts() {
            //NOTE: left to right, from top to down
            for (int i = 0; i < rows; i++) {
                // Flushes the run left from the end of the previous row, so runs never continue
                // across rows; the last row's run is flushed after the loop.
                ClearTmpList();
                for (int c = 0; c < cols - 1; c++) {
                    tmpCellItem1 = GetCellItemByIndex(i * cols + c);
                    tmpCellItem2 = GetCellItemByIndex(i * cols + c + 1);
                    if (null != tmpCellItem1 && null != tmpCellItem2 &&
                        tmpCellItem1.isOnTargetGridCell && tmpCellItem2.isOnTargetGridCell &&
                        tmpCellItem1.cellType == tmpCellItem2.cellType
                        &&
                        (int)tmpCellItem1.cellType < 8
                        ) {
                        if (!tmpList.Contains(tmpCellItem1)) {
                            tmpList.Add(tmpCellItem1);
                        }
                        if (!tmpList.Contains(tmpCellItem2)) {
                            tmpList.Add(tmpCellItem2);
                        }
                    }
                    else {
                        ClearTmpList();
                    }
                }
            }

            ClearTmpList();
        }

        /// <summary>
        /// The same run logic down each column; index c × cols + i is row c, column i, the loop
        /// variables being used the other way round from the row scan.
        /// </summary>
        public void CheckGridVerticals() {
            //NOTE: top to down, from left to right
            for (int i = 0; i < cols; i++) {
                ClearTmpList();
                for (int c = 0; c < rows - 1; c++) {
                    tmpCellItem1 = GetCellItemByIndex(c * cols + i);
                    tmpCellItem2 = GetCellItemByIndex((c + 1) * cols + i);
                    if (null != tmpCellItem1 && null != tmpCellItem2 &&
                        tmpCellItem1.isOnTargetGridCell && tmpCellItem2.isOnTargetGridCell &&
                        tmpCellItem1.cellType == tmpCellItem2.cellType
                        &&
                        (int)tmpCellItem1.cellType < 8
                        ) {
                        if (!tmpList.Contains(tmpCellItem1)) {
                            tmpList.Add(tmpCellItem1);
                        }
                        if (!tmpList.Contains(tmpCellItem2)) {
                            tmpList.Add(tmpCellItem2);
                        }
                    }
                    else {
                        ClearTmpList();
                    }
                }
            }

            ClearTmpList();
        }

        /// <summary>
        /// Scans down-right diagonals, pairing (i, j) with (i + 1, j + 1). The first loop starts a
        /// diagonal from each row of column 0, from row rows − 2 up to row 0; the second starts in
        /// row 0 at columns 1 to cols − 2, so 20 rows and 10 columns give 19 + 8 diagonals. The
        /// bounds keep both cells on the board, and every diagonal ends with a flush.
        /// </summary>
        public void CheckGridDiagonalsRight() {

            //NOTE: bottom to top, left to right
            int c = rows - 2;
            do {
                for (int i = c, j = 0; i < rows - 1 && j < cols - 1; i++, j++) {
                    tmpCellItem1 = GetCellItemByIndex(i * cols + j);
                    tmpCellItem2 = GetCellItemByIndex((i + 1) * cols + j + 1);

                    if (null != tmpCellItem1 && null != tmpCellItem2 &&
                        tmpCellItem1.isOnTargetGridCell && tmpCellItem2.isOnTargetGridCell &&
                        tmpCellItem1.cellType == tmpCellItem2.cellType
                        &&
                        (int)tmpCellItem1.cellType < 8
                        ) {
                        if (!tmpList.Contains(tmpCellItem1)) {
                            tmpList.Add(tmpCellItem1);
                        }
                        if (!tmpList.Contains(tmpCellItem2)) {
                            tmpList.Add(tmpCellItem2);
                        }
                    }
                    else {
                        ClearTmpList();
                    }
                }
                ClearTmpList();
                c--;
            }
            while (c >= 0);

            //NOTE: top to bottom, left to right
            int k = 1;
            do {
                for (int i = 0, j = k; i < rows - 1 && j < cols - 1; i++, j++) {
                    tmpCellItem1 = GetCellItemByIndex(i * cols + j);
                    tmpCellItem2 = GetCellItemByIndex((i + 1) * cols + j + 1);

                    if (null != tmpCellItem1 && null != tmpCellItem2 &&
                        tmpCellItem1.isOnTargetGridCell && tmpCellItem2.isOnTargetGridCell &&
                        tmpCellItem1.cellType == tmpCellItem2.cellType
                        &&
                        (int)tmpCellItem1.cellType < 8
                        ) {
                        if (!tmpList.Contains(tmpCellItem1)) {
                            tmpList.Add(tmpCellItem1);
                        }
                        if (!tmpList.Contains(tmpCellItem2)) {
                            tmpList.Add(tmpCellItem2);
                        }
                    }
                    else {
                        ClearTmpList();
                    }
                }
                ClearTmpList();
                k++;
            }
            while (k < cols - 1);
        }
        /// <summary>
        /// Scans up-right diagonals, pairing (i, j) with (i − 1, j + 1). The first loop starts in
        /// column 0 at rows rows − 1 down to 1, the second in the bottom row at columns 1 to cols −
        /// 2; i &gt; 0 and j &lt; cols − 1 keep the partner cell on the board.
        /// </summary>
        public void CheckGridDiagonalsLeft() {

            //NOTE: bottom to top, left to right
            int c = rows - 1;
            do {
                for (int i = c, j = 0; i > 0 && j < cols - 1; i--, j++) {
                    tmpCellItem1 = GetCellItemByIndex(i * cols + j);
                    tmpCellItem2 = GetCellItemByIndex((i - 1) * cols + j + 1);
                    if (null != tmpCellItem1 && null != tmpCellItem2 &&
                        tmpCellItem1.isOnTargetGridCell && tmpCellItem2.isOnTargetGridCell &&
                        tmpCellItem1.cellType == tmpCellItem2.cellType
                        &&
                        (int)tmpCellItem1.cellType < 8
                        ) {
                        if (!tmpList.Contains(tmpCellItem1)) {
                            tmpList.Add(tmpCellItem1);
                        }
                        if (!tmpList.Contains(tmpCellItem2)) {
                            tmpList.Add(tmpCellItem2);
                        }
                    } else {
                        ClearTmpList();
                    }
                }
                ClearTmpList();
                c--;
            }
            while (c > 0);

            //NOTE: top to bottom, left to right
            int k = 1;
            do {
                for (int i = rows - 1, j = k; i > 0 && j < cols - 1; i--, j++) {
                    tmpCellItem1 = GetCellItemByIndex(i * cols + j);
                    tmpCellItem2 = GetCellItemByIndex((i - 1) * cols + j + 1);

                    if (null != tmpCellItem1 && null != tmpCellItem2 &&
                        tmpCellItem1.isOnTargetGridCell && tmpCellItem2.isOnTargetGridCell &&
                        tmpCellItem1.cellType == tmpCellItem2.cellType
                        &&
                        (int)tmpCellItem1.cellType < 8
                        ) {
                        if (!tmpList.Contains(tmpCellItem1)) {
                            tmpList.Add(tmpCellItem1);
                        }
                        if (!tmpList.Contains(tmpCellItem2)) {
                            tmpList.Add(tmpCellItem2);
                        }
                    }
                    else {
                        ClearTmpList();
                    }
                }
                ClearTmpList();
                k++;
            }
            while (k < cols - 1);
        }

        /// <summary>
        /// Like GetCellItemByIndex but skips obstacles, so MoveDownGridCellItems never picks an
        /// obstacle up.
        /// </summary>
        public CellItem GetCellItemExceptObstacleByIndex(int index) {
            if (index < 0 || index >= cells.Count) {
                return null;
            }
            foreach (CellItem ci in cellItems) {
                if (null != ci && index == ci.gridIndex && ci.cellType != CellItem.CELL_TYPE.Obstacle) {
                    return ci;
                }
            }
            return null;
        }

        /// <summary>
        /// Linear scan returning the first item whose gridIndex matches; indices off the board give
        /// null, which the neighbour checks rely on above the top and below the bottom.
        /// </summary>
        public CellItem GetCellItemByIndex(int index) {
            if (index < 0 || index >= cells.Count) {
                return null;
            }
            foreach (CellItem ci in cellItems) {
                if (null != ci && index == ci.gridIndex) {
                    return ci;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the item's position in cellItems instead of the item, so SetRandomCell can
        /// replace it in place; -1 when absent or off the board.
        /// </summary>
        public int GetOrderByIndex(int index) {
            if (index < 0 || index >= cells.Count) {
                return -1;
            }
            for (int i = 0; i < cellItems.Count; i++) {
                if (null != cellItems[i] && cellItems[i].gridIndex == index) {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Applies one row of gravity to landed items. Each column is scanned from the
        /// second-lowest row upwards, so an item can drop into space freed by the item below in the
        /// same tick and a stack above a gap falls together. Obstacles stay put, falling items
        /// count as taken cells, and the result is true if anything moved.
        /// </summary>
        public bool MoveDownGridCellItems() {
            //NOTE: true if at least one grid cell item moved down
            _flag = false;

            {
                int nn;

                for (int i = 0, j = 0; i < cols; i++) {
                    nn = 0;
                    for (j = rows - 2; j >= 0; j--) {
                        //NOTE: do not allow to move the obstacle cell items
                        tmpCellItem1 = GetCellItemExceptObstacleByIndex(j * cols + i);

                        if (null == tmpCellItem1 || CellItem.CELL_TYPE.Obstacle == tmpCellItem1.cellType) {
                            continue;
                        }

                        // j stops at rows − 2, so index + cols is always on the board; moving only
                        // changes gridIndex.
                        if (IsFreeCellIndexAll(tmpCellItem1.gridIndex + cols)) {
                            nn++;
                        }
                        else {
                            continue;
                        }

                        if (nn > 0) {
                            _flag = true;
                        }

                        tmpCellItem1.gridIndex += cols;


                    }
                }
            }

            return _flag;
        }
        /// <summary>
        /// Steps the falling set down one row. Items that cannot move join cellItems and leave
        /// their slot, so a set can land one item at a time; when every slot is empty the spawn
        /// flag is raised for UpdateRunning.
        /// </summary>
        public void MoveDownCurrentCellItems() {
            _setCurrentAndNextCellItems = false;
            // Descending gridIndex moves the lowest item first: if two items sit one above the
            // other at 24 and 14, 24 moves to 34 and frees 24 for the item above; in ascending
            // order 14 would find 24 taken and land.
            SortBubble(currentCellItems, false);
            for (int i = 0; i < currentCellItems.Length; i++) {
                CellItem cellItem = currentCellItems[i];
                if (null == cellItem) {
                    continue;
                }
                // The range test keeps bottom-row items from looking past the board;
                // IsFreeCellIndexAll also counts the other falling items as taken.
                if (cellItem.gridIndex + cols < cells.Count && IsFreeCellIndexAll(cellItem.gridIndex + cols)) {
                    cellItem.gridIndex += cols;
                } else {
                    //NOTE: add to save for future resume and delete from wueue
                    //      data from current to the grid inside
                    cellItems.Add(cellItem);
                    // Once in cellItems the item is saved, matched and moved by grid gravity; the
                    // emptied slot is skipped from now on.
                    currentCellItems[i] = null;
                }
            }
            // NOTE: 2 CHECK IF ALL ARE NULL
            _flag = true;
            foreach (CellItem cellItem in currentCellItems) {
                if (null != cellItem) {
                    _flag = false;
                    break;
                }
            }
            if (!_flag) {
                return;
            }
            // Raised only when all three slots are null, including when the set was already empty
            // on entry.
            _setCurrentAndNextCellItems = true;
        }

        /// <summary>
        /// Queues each landed Electric item and up to twelve cells: the four diagonal neighbours
        /// and the eight cells two steps away in a straight or diagonal line. The four straight
        /// neighbours are not included; obstacles and items off target are skipped.
        /// </summary>
        public void CheckGridElectrics() {
            for (int i = 0; i < rows; i++) {
                for (int c = 0; c < cols; c++) {
                    tmpCellItem1 = GetCellItemByIndex(i * cols + c);
                    if (null != tmpCellItem1 && tmpCellItem1.cellType == CellItem.CELL_TYPE.Electric && tmpCellItem1.isOnTargetGridCell) {
                        if (!listDeleteCells.Contains(tmpCellItem1)) {
                            listDeleteCells.Add(tmpCellItem1);
                        }
                        tmpCellItem2 = GetCellItemByIndex((i - 2) * cols + c);
                        if (null != tmpCellItem2 && tmpCellItem2.cellType != CellItem.CELL_TYPE.Obstacle && !listDeleteCells.Contains(tmpCellItem2) && tmpCellItem2.isOnTargetGridCell) {
                            listDeleteCells.Add(tmpCellItem2);
                        }

                        // The column guards c + 1, c + 2, c > 0 and c > 1 match the horizontal
                        // reach of each offset.
                        if (c + 1 < cols) {
                            tmpCellItem2 = GetCellItemByIndex((i - 1) * cols + c + 1);
                            if (null != tmpCellItem2 && tmpCellItem2.cellType != CellItem.CELL_TYPE.Obstacle && !listDeleteCells.Contains(tmpCellItem2) && tmpCellItem2.isOnTargetGridCell) {
                                listDeleteCells.Add(tmpCellItem2);
                            }
                        }

                        if (c + 2 < cols) {
                            tmpCellItem2 = GetCellItemByIndex((i - 2) * cols + c + 2);
                            if (null != tmpCellItem2 && tmpCellItem2.cellType != CellItem.CELL_TYPE.Obstacle && !listDeleteCells.Contains(tmpCellItem2) && tmpCellItem2.isOnTargetGridCell) {
                                listDeleteCells.Add(tmpCellItem2);
                            }
                        }

                        if (c + 2 < cols) {
                            tmpCellItem2 = GetCellItemByIndex(i * cols + c + 2);
                            if (null != tmpCellItem2 && tmpCellItem2.cellType != CellItem.CELL_TYPE.Obstacle && !listDeleteCells.Contains(tmpCellItem2) && tmpCellItem2.isOnTargetGridCell) {
                                listDeleteCells.Add(tmpCellItem2);
                            }
                        }

                        if (c + 1 < cols) {
                            tmpCellItem2 = GetCellItemByIndex((i + 1) * cols + c + 1);
                            if (null != tmpCellItem2 && tmpCellItem2.cellType != CellItem.CELL_TYPE.Obstacle && !listDeleteCells.Contains(tmpCellItem2) && tmpCellItem2.isOnTargetGridCell) {
                                listDeleteCells.Add(tmpCellItem2);
                            }
                        }

                        if (c + 2 < cols) {
                            tmpCellItem2 = GetCellItemByIndex((i + 2) * cols + c + 2);
                            if (null != tmpCellItem2 && tmpCellItem2.cellType != CellItem.CELL_TYPE.Obstacle && !listDeleteCells.Contains(tmpCellItem2) && tmpCellItem2.isOnTargetGridCell) {
                                listDeleteCells.Add(tmpCellItem2);
                            }
                        }

                        tmpCellItem2 = GetCellItemByIndex((i + 2) * cols + c);
                        if (null != tmpCellItem2 && tmpCellItem2.cellType != CellItem.CELL_TYPE.Obstacle && !listDeleteCells.Contains(tmpCellItem2) && tmpCellItem2.isOnTargetGridCell) {
                            listDeleteCells.Add(tmpCellItem2);
                        }

                        if (c > 0) {
                            tmpCellItem2 = GetCellItemByIndex((i + 1) * cols + c - 1);
                            if (null != tmpCellItem2 && tmpCellItem2.cellType != CellItem.CELL_TYPE.Obstacle && !listDeleteCells.Contains(tmpCellItem2) && tmpCellItem2.isOnTargetGridCell) {
                                listDeleteCells.Add(tmpCellItem2);
                            }
                        }
                        if (c > 1) {
                            tmpCellItem2 = GetCellItemByIndex((i + 2) * cols + c - 2);
                            if (null != tmpCellItem2 && tmpCellItem2.cellType != CellItem.CELL_TYPE.Obstacle && !listDeleteCells.Contains(tmpCellItem2) && tmpCellItem2.isOnTargetGridCell) {
                                listDeleteCells.Add(tmpCellItem2);
                            }
                        }
                        if (c > 1) {
                            tmpCellItem2 = GetCellItemByIndex(i * cols + c - 2);
                            if (null != tmpCellItem2 && tmpCellItem2.cellType != CellItem.CELL_TYPE.Obstacle && !listDeleteCells.Contains(tmpCellItem2) && tmpCellItem2.isOnTargetGridCell) {
                                listDeleteCells.Add(tmpCellItem2);
                            }
                        }

                        if (c > 0) {
                            tmpCellItem2 = GetCellItemByIndex((i - 1) * cols + c - 1);
                            if (null != tmpCellItem2 && tmpCellItem2.cellType != CellItem.CELL_TYPE.Obstacle && !listDeleteCells.Contains(tmpCellItem2) && tmpCellItem2.isOnTargetGridCell) {
                                listDeleteCells.Add(tmpCellItem2);
                            }
                        }

                        if (c > 1) {
                            tmpCellItem2 = GetCellItemByIndex((i - 2) * cols + c - 2);
                            if (null != tmpCellItem2 && tmpCellItem2.cellType != CellItem.CELL_TYPE.Obstacle && !listDeleteCells.Contains(tmpCellItem2) && tmpCellItem2.isOnTargetGridCell) {
                                listDeleteCells.Add(tmpCellItem2);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Queues each landed RandomColor item and recolours its up to eight neighbours to random
        /// colours 1 to 7 through SetRandomCell; unlike the other specials it does not queue the
        /// neighbours.
        /// </summary>
        public void CheckGridRandomColors() {
            for (int i = 0; i < rows; i++) {
                for (int c = 0; c < cols; c++) {
                    tmpCellItem1 = GetCellItemByIndex(i * cols + c);
                    // NOTE: targeted on target grid
                    if (
                        null != tmpCellItem1
                        && tmpCellItem1.cellType == CellItem.CELL_TYPE.RandomColor
                        && tmpCellItem1.isOnTargetGridCell
                        ) {
                        if (!listDeleteCells.Contains(tmpCellItem1)) {
                            listDeleteCells.Add(tmpCellItem1);
                        }

                        // Any non-obstacle neighbour is replaced, so a special item next to it
                        // becomes a plain colour.
                        tmpCellItem2 = GetCellItemByIndex((i - 1) * cols + c);
                        if (null != tmpCellItem2 && tmpCellItem2.cellType != CellItem.CELL_TYPE.Obstacle && tmpCellItem2.isOnTargetGridCell) {
                            SetRandomCell(tmpCellItem2);
                        }

                        if (c + 1 < cols) {
                            tmpCellItem2 = GetCellItemByIndex((i - 1) * cols + c + 1);
                            if (null != tmpCellItem2 && tmpCellItem2.cellType != CellItem.CELL_TYPE.Obstacle && tmpCellItem2.isOnTargetGridCell) {
                                SetRandomCell(tmpCellItem2);
                            }
                        }

                        if (c + 1 < cols) {
                            tmpCellItem2 = GetCellItemByIndex(i * cols + c + 1);
                            if (null != tmpCellItem2 && tmpCellItem2.cellType != CellItem.CELL_TYPE.Obstacle && tmpCellItem2.isOnTargetGridCell) {
                                SetRandomCell(tmpCellItem2);
                            }
                        }

                        if (c + 1 < cols) {
                            tmpCellItem2 = GetCellItemByIndex((i + 1) * cols + c + 1);
                            if (null != tmpCellItem2 && tmpCellItem2.cellType != CellItem.CELL_TYPE.Obstacle && tmpCellItem2.isOnTargetGridCell) {
                                SetRandomCell(tmpCellItem2);
                            }
                        }

                        tmpCellItem2 = GetCellItemByIndex((i + 1) * cols + c);
                        if (null != tmpCellItem2 && tmpCellItem2.cellType != CellItem.CELL_TYPE.Obstacle && tmpCellItem2.isOnTargetGridCell) {
                            SetRandomCell(tmpCellItem2);
                        }

                        if (c > 0) {
                            tmpCellItem2 = GetCellItemByIndex((i + 1) * cols + c - 1);
                            if (null != tmpCellItem2 && tmpCellItem2.cellType != CellItem.CELL_TYPE.Obstacle && tmpCellItem2.isOnTargetGridCell) {
                                SetRandomCell(tmpCellItem2);
                            }
                        }
                        if (c > 0) {
                            tmpCellItem2 = GetCellItemByIndex(i * cols + c - 1);
                            if (null != tmpCellItem2 && tmpCellItem2.cellType != CellItem.CELL_TYPE.Obstacle && tmpCellItem2.isOnTargetGridCell) {
                                SetRandomCell(tmpCellItem2);
                            }
                        }
                        if (c > 0) {
                            tmpCellItem2 = GetCellItemByIndex((i - 1) * cols + c - 1);
                            if (null != tmpCellItem2 && tmpCellItem2.cellType != CellItem.CELL_TYPE.Obstacle && tmpCellItem2.isOnTargetGridCell) {
                                SetRandomCell(tmpCellItem2);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Queues each landed Ice item and a plus shape of up to two cells in each straight
        /// direction, eight cells at most; diagonal cells are not touched.
        /// </summary>
        public void CheckGridIces() {
            for (int i = 0; i < rows; i++) {
                for (int c = 0; c < cols; c++) {
                    tmpCellItem1 = GetCellItemByIndex(i * cols + c);
                    if (null != tmpCellItem1 && tmpCellItem1.cellType == CellItem.CELL_TYPE.Ice && tmpCellItem1.isOnTargetGridCell) {
                        if (!listDeleteCells.Contains(tmpCellItem1)) {
                            listDeleteCells.Add(tmpCellItem1);
                        }

                        // iii is the distance, 1 and then 2, used in all four straight directions.
                        for (int iii = 1; iii <= 2; iii++) {
                            tmpCellItem2 = GetCellItemByIndex((i - iii) * cols + c);
                            if (null != tmpCellItem2 && tmpCellItem2.cellType != CellItem.CELL_TYPE.Obstacle && !listDeleteCells.Contains(tmpCellItem2) && tmpCellItem2.isOnTargetGridCell) {
                                listDeleteCells.Add(tmpCellItem2);
                            }

                            // c + iii < cols and c >= iii keep the horizontal reach inside the
                            // row; the vertical reach relies on the null returned for off-board
                            // indices.
                            if (c + iii < cols) {
                                tmpCellItem2 = GetCellItemByIndex(i * cols + c + iii);
                                if (null != tmpCellItem2 && tmpCellItem2.cellType != CellItem.CELL_TYPE.Obstacle && !listDeleteCells.Contains(tmpCellItem2) && tmpCellItem2.isOnTargetGridCell) {
                                    listDeleteCells.Add(tmpCellItem2);
                                }
                            }

                            tmpCellItem2 = GetCellItemByIndex((i + iii) * cols + c);
                            if (null != tmpCellItem2 && tmpCellItem2.cellType != CellItem.CELL_TYPE.Obstacle && !listDeleteCells.Contains(tmpCellItem2) && tmpCellItem2.isOnTargetGridCell) {
                                listDeleteCells.Add(tmpCellItem2);
                            }

                            if (c >= iii) {
                                tmpCellItem2 = GetCellItemByIndex(i * cols + c - iii);
                                if (null != tmpCellItem2 && tmpCellItem2.cellType != CellItem.CELL_TYPE.Obstacle && !listDeleteCells.Contains(tmpCellItem2) && tmpCellItem2.isOnTargetGridCell) {
                                    listDeleteCells.Add(tmpCellItem2);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Swaps an item for a new random colour at the same list position and grid index and then
        /// destroys the old object, so list order and board cell stay the same. An index with no
        /// item in cellItems changes nothing.
        /// </summary>
        public void SetRandomCell(CellItem ci) {
            if (null == ci) {
                return;
            }
            _index = GetOrderByIndex(ci.gridIndex);

            if (_index >= 0 && _index < cellItems.Count) {
                cellItems[_index] = InstantiateCellItem( GetCellType( Random.Range(0, 7) + 1 ) );
                if (null == cellItems[_index]) {
                    cellItems[_index] = ci;
                    return;
                }

                cellItems[_index].gridIndex = ci.gridIndex;
                DestroyImmediate(ci.gameObject);
            }
        }

        #endregion




        #region Checkers

        /// <summary>
        /// The order matters. The special-item checks queue and recolour cells before the line
        /// scans, so cells recoloured by a random-colour item can already form a line in this same
        /// pass. Deletion comes next and SaveGrid last, so the save never contains items cleared
        /// here. A game over keeps the level layout that SetGameOver saved.
        /// </summary>
        public void CheckGrid() {
            // The specials share listDeleteCells, and their Contains checks keep one item from
            // being queued twice when two specials reach it.
            CheckGridTnts();
            CheckGridBricks();
            CheckGridElectrics();
            CheckGridIces();
            CheckGridRandomColors();
            CheckGridHorizonts();
            CheckGridVerticals();
            CheckGridDiagonalsRight();
            CheckGridDiagonalsLeft();
            //NOTE: Check new deletes
            CheckGridDeleteItems();
            //NOTE: save current grid
            if (state != STATE.GameOver) {
                // This runs on every CheckGrid call, at every movement tick and every spawn, so
                // the resume data follows the board tick by tick.
                SaveGrid();
            }
        }

        /// <summary>
        /// checks the grid items to be deleted, after the deletions of cells
        /// </summary>
        public void CheckGridDeleteItems() {
            // Consumes the queue built by the checks. Each item still on target gives 25 points,
            // leaves cellItems at once, plays a type-specific effect and, when sounds are on, a
            // one-shot copy of its clip; the object is destroyed after laserDurationInSeconds.
            // Four items make 100 points.
            for (int i = 0; i < listDeleteCells.Count; i++) {
                CellItem ci = listDeleteCells[i];
                // Null entries and items not on their target cell are skipped without scoring.
                if (null == ci || !ci.isOnTargetGridCell) {
                    continue;
                }

                //NOTE: 25 score for each time
                int totalScore = 25;
                score          += totalScore;

                //NOTE: Better Gameover system in that way by this
                //      to not show negative user score
                if (score > 10 * targetScore) {
                    // The game ends once score passes ten times the target, e.g. above 16 000 at
                    // level 8 with a target of 1600.
                    SetGameOver();
                    return;
                }

                // Removed from the list before the delayed Destroy, so checks and gravity ignore
                // it while the laser plays.
                cellItems.Remove(ci);
                //NOTE: EFFECTS
                if (ci.cellType == CellItem.CELL_TYPE.Tnt || ci.cellType == CellItem.CELL_TYPE.TntTimer) {
                    EffectsManager.Instance.PlayEffect(EffectsManager.EffectType.TntExplosion, ci.transform.position);
                }
                else if (ci.cellType == CellItem.CELL_TYPE.Brick) {
                    EffectsManager.Instance.PlayEffect(EffectsManager.EffectType.ConcreteExplosion, ci.transform.position);
                }
                else if (ci.cellType == CellItem.CELL_TYPE.Electric) {
                    EffectsManager.Instance.PlayEffect(EffectsManager.EffectType.ElectricExplosion, ci.transform.position);
                } 
                else if (ci.cellType == CellItem.CELL_TYPE.Ice) {
                    EffectsManager.Instance.PlayEffect(EffectsManager.EffectType.IceExplosion, ci.transform.position);
                }
                else {
                    EffectsManager.Instance.PlayEffect(EffectsManager.EffectType.ConcreteExplosion, ci.transform.position);
                }

                //NOTE: sounds for grid cell items
                if (1 == PlayerPrefs.GetInt("SoundsActive", 1)) {
                    // A separate object plays the sound, so it is not cut off when the item is
                    // destroyed; it removes itself after the clip's length.
                    _go = new GameObject(ci.name + "_SOUND");
                    _go.AddComponent(typeof (AudioSource));
                    _go.audio.playOnAwake = false;
                    _go.audio.clip = ci.audio.clip;
                    _go.audio.PlayOneShot(_go.audio.clip);
                    Destroy(_go, _go.audio.clip.length);
                }

                //NOTE: destroyed after the laser animation
                Destroy(ci.gameObject, laserDurationInSeconds);
            }
            // Emptied after processing, so each pass starts with a fresh queue.
            listDeleteCells.Clear();
        }

        /// <summary>
        /// Checkes that the index value to the grid cell does not be assigned to another object, 
        /// so it is a CELL FREE
        /// </summary>
        /// <param name="index">grid cell index</param>
        /// <returns>true if the current grid cell is free * !* false otherwise</returns>
        public bool IsFreeCellIndexGrid(int index) {
            // Off-board indices count as taken, so cells below the bottom row block falling items.
            // Only landed items are checked.
            if (index < 0 || index >= cells.Count) {
                return false;
            }
            foreach (CellItem ci in cellItems) {
                if (null != ci && index == ci.gridIndex) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Checkes if the current and the grid is free at the passed index
        /// </summary>
        /// <param name="index">grid cell index</param>
        /// <returns>true if the current grid cell is free * !* false otherwise</returns>
        public bool IsFreeCellIndexAll(int index) {
            // Adds the falling set to the test; falling items block each other here, which is why
            // MoveDownCurrentCellItems sorts first.
            if (!IsFreeCellIndexGrid(index)) {
                return false;
            }

            foreach (CellItem ci in currentCellItems) {
                if (null != ci && index == ci.gridIndex) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Checks in the current grid cell column index, where the selected index was specified,
        /// Next to see if there is any obstacles cell item, so to loose the game
        /// </summary>
        /// <param name="index">the grid cell index to be computed the next column value</param>
        /// <returns>true if there is a onstacle cell item with less or equal the index in the current column *!* false otherwise</returns>
        public bool IsOnTargetColumnUnderCellAtIndex(int index) {
            // Walks down the column from index in steps of cols: an empty cell gives false, an
            // obstacle gives true, and a column filled to the bottom gives true. With 10 columns
            // from index 145 it checks 145, 155, 165 and so on until one decides.
            _ii = index / cols;
            _jj = index % cols;

            for (int i = index; i < cells.Count; i += cols) {
                CellItem cellItem = GetCellItemByIndex(i);
                if (null == cellItem) {
                    return false;
                }
                if (CellItem.CELL_TYPE.Obstacle == cellItem.cellType) {
                    return true;
                }
            }
            return true;
        }

        /// <summary>
        /// Order to from shmallest to highest or from highest to smalles gridIndex of the cell items inside
        /// a list of currents.
        /// </summary>
        /// <param name="list">currentCellItems</param>
        /// <param name="ascending">if false descending</param>
        public void SortBubble(CellItem[] list, bool ascending) {
            
            //NOTE: ascending
            if (ascending) {
                // Bubble sort on gridIndex; pairs with a null member are never compared or
                // swapped, so a null slot separates the items on either side of it.
                for (int i = 1; i < list.Length; i++) {
                    for (int j = 0; j < list.Length - i; j++) {
                        
                        if (null == list[j] || null == list[j + 1]) {
                            continue;
                        }

                        if (!(list[j].gridIndex > list[j + 1].gridIndex)) {
                            continue;
                        }
                        CellItem ci     = list[j];
                        list[j]         = list[j + 1];
                        list[j + 1]     = ci;
                    }
                }
            }
            //NOTE: descending
            else
                for (int i = 1; i < list.Length; i++) {
                    for (int j = 0; j < list.Length - i; j++) {
                        
                        if (null == list[j] || null == list[j + 1]) {
                            continue;
                        }

                        if (!(list[j].gridIndex < list[j + 1].gridIndex)) {
                            continue;
                        }
                        CellItem ci     = list[j];
                        list[j]         = list[j + 1];
                        list[j + 1]     = ci;
                    }
                }
        }
        #endregion




        #region Gizmos Drawing Method

        /// <summary>
        /// Busy gizmos draw method for debugging purposes
        /// </summary>
        void OnDrawGizmos() {
            if (enableGizmos) {
                GizmosDrawGrid();
            }
        }

        /// <summary>
        /// Busy gizmos draw method for debugging purposes with close colors, lines and points
        /// </summary>
        void GizmosDrawGrid() {
            
            // Needs at least four rows and columns; draws a small sphere at each cell centre
            // shifted by −10 in z, then the row and column lines.
            if (3 >= rows || 3 >= cols) {
                return;
            }

            //NOTE: draw the center of each grid with little grey spheres
            foreach (Vector3 v3 in cells) {
                Gizmos.DrawSphere(new Vector3(v3.x, v3.y, v3.z - 10f), cellWidth * .05f);
            }

            //NOTE: draw rows
            for (int i = 0; i <= rows; i++) {
                _v31 = new Vector3(upperLeftPoint.position.x, upperLeftPoint.position.y - cellHeight * i, upperLeftPoint.position.z);
                _v32 = new Vector3(lowerRightPoint.position.x, upperLeftPoint.position.y - cellHeight * i, lowerRightPoint.position.z);
                Gizmos.DrawLine(_v31, _v32);
            }

            //NOTE: draw cols
            for (int i = 0; i <= cols; i++) {
                _v31 = new Vector3(upperLeftPoint.position.x + cellWidth * i, upperLeftPoint.position.y, upperLeftPoint.position.z);
                _v32 = new Vector3(upperLeftPoint.position.x + cellWidth * i, lowerRightPoint.position.y, lowerRightPoint.position.z);
                Gizmos.DrawLine(_v31, _v32);
            }
        }

        #endregion

        #region GameOver Methods

        /// <summary>
        /// Sets a static board game lose message
        /// </summary>
        public void SetGameOver() {

            // Clears the board, stores a resume save holding only the level's own layout with zero
            // state, score and timers, then shows success when score reached targetScore and
            // failure otherwise. Both outcomes check for GameOver first, so only the first call
            // shows the result screen.
            ClearGrid();

            //NOTE: save only state and empty grid
            if (instance.level > 7) {
                // From level 8 on, 1 is stored under the ControlButtons home-button key before the
                // save.
                PlayerPrefs.SetInt("TetrisColor.ControlButtons.ButtonHome", 1);
            }
            //NOTE: SAVE LEVEL GRID, TO BE RELOADED NEXT TIMEs
            instance.SaveGrid(0, 0, 0, 0, LibXML.GameStateData.instance.GetLevelString(level), string.Empty, string.Empty);

            // Reaching the target exactly counts as success.
            if (score >= targetScore) {
                SetLevelCompletedSuccess();
                return;
            }
            SetLevelCompletedFailed();
        }

        private void SetLevelCompletedFailed() {
            // LevelCompleted takes its setup from static fields, so they are set before the prefab
            // is instantiated; Init is named as the callback on this object.
            if (state == STATE.GameOver) {
                return;
            }
            state                               = STATE.GameOver;
            LevelCompleted.success              = false;
            LevelCompleted.secondsCountPoints   = 0.01f;
            LevelCompleted.eventListener        = this.gameObject;
            LevelCompleted.loadLevelCallbackName = "Init";
            Instantiate(levelCompletedPrefab);
        }

        private void SetLevelCompletedSuccess() {
            if (state == STATE.GameOver) {
                return;
            }
            state                               = STATE.GameOver;
            LevelCompleted.success              = true;
            LevelCompleted.needToCheckNewRecord = true;
            LevelCompleted.score                = score;
            LevelCompleted.secondsCountPoints   = 2.7f; // NOTE: 2.7f
            // Success always gives three stars.
            LevelCompleted.stars                = 3;
            LevelCompleted.eventListener        = this.gameObject;
            LevelCompleted.loadLevelCallbackName = "Init";
            
            Instantiate(levelCompletedPrefab);
        }

        /// <summary>
        /// Grid destroyer
        /// </summary>
        void OnDestroy() {
            // Writes every PlayerPrefs key set by the saves to disk when the grid object is
            // destroyed.
            PlayerPrefs.Save();
        }

        #endregion

        #region Enums & Members

        /// <summary>
        /// Values 0 to 4 in declaration order; the stored 0 of ClearSavedGrid and the default of
        /// LoadGrid both mean Init, and nothing in this class assigns LevelConstructor.
        /// </summary>
        public enum STATE {
            Init,
            Running,
            Paused,
            GameOver,
            LevelConstructor
        }

        #endregion
    }
}
