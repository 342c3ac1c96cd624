using System.Collections.Generic;
using UnityEngine;

namespace TetrisColor
{
    /// <summary>
    /// The game's controls: eight on-screen buttons and the gestures inside the grid (swipe up =
    /// rotate, tap = change colour, swipe left/right/down = move by the swipe's length). The
    /// Gesture methods move the falling piece (Grid.currentCellItems); the tutorial calls them too.
    /// </summary>
    public class ControlButtons : MonoBehaviour
    {
        public static ControlButtons instance;

        public GameObject buttonChangeColor,
                          buttonDown,
                          buttonHome,
                          buttonLeft,
                          buttonPause,
                          buttonRestartLevel,
                          buttonRight,
                          buttonRotate;

        private GameObject _pressedButton;
        private bool _pressedInGrid;
        private Vector3 _pressPos;

        void Awake() {
            instance = this;
        }

        /// <summary>
        /// Called before each new piece: a press begun on the old piece does not act on the new one.
        /// </summary>
        public void Init() {
            _pressedButton = null;
            _pressedInGrid = false;
        }

        /// <summary>
        /// Rotates the three-item piece around its middle item: a row becomes a column (left item
        /// on top) and a column a row (top item on the right), only into free cells inside the grid.
        /// </summary>
        public void GestureUp() {
            Grid g = Grid.instance;
            List<CellItem> s = Piece();
            if (s.Count != Grid.CELL_ITEMS_PER_OBJ) {
                return;
            }
            // IsFreeCellIndexGrid refuses cells above or below the grid; a column stays clear of
            // the side walls.
            int mid = s[1].gridIndex, c = mid % g.cols, first, last;
            if (s[2].gridIndex - s[0].gridIndex == 2) {
                first = mid - g.cols;
                last = mid + g.cols;
            }
            else {
                if (c < 1 || c + 1 >= g.cols) {
                    return;
                }
                first = mid + 1;
                last = mid - 1;
            }
            if (!g.IsFreeCellIndexGrid(first) || !g.IsFreeCellIndexGrid(last)) {
                return;
            }
            s[0].gridIndex = first;
            s[2].gridIndex = last;
        }

        /// <summary>
        /// Cycles the piece's types: each item moves on to the next cell of the piece (in grid
        /// index order), the last one back to the first cell.
        /// </summary>
        public void GestureClick() {
            List<CellItem> s = Piece();
            if (s.Count < 2) {
                return;
            }
            int lastIndex = s[s.Count - 1].gridIndex;
            for (int i = s.Count - 1; i > 0; i--) {
                s[i].gridIndex = s[i - 1].gridIndex;
            }
            s[0].gridIndex = lastIndex;
        }

        public void GestureLeft(float distance) {
            Shift(0, -1, Steps(distance, Grid.instance.cellWidth));
        }

        public void GestureRight(float distance) {
            Shift(0, 1, Steps(distance, Grid.instance.cellWidth));
        }

        public void GestureDown(float distance) {
            Shift(1, 0, Steps(distance, Grid.instance.cellHeight));
        }

        private static int Steps(float distance, float cellSize) {
            return Mathf.RoundToInt(Mathf.Abs(distance) / cellSize);
        }

        /// <summary>
        /// The falling items sorted by grid index.
        /// </summary>
        private List<CellItem> Piece() {
            List<CellItem> list = new List<CellItem>();
            foreach (CellItem ci in Grid.instance.currentCellItems) {
                if (null != ci) {
                    list.Add(ci);
                }
            }
            list.Sort((a, b) => a.gridIndex.CompareTo(b.gridIndex));
            return list;
        }

        /// <summary>
        /// Moves the piece one cell at a time, up to the given count, while every item's next cell
        /// is inside the grid and holds no landed item.
        /// </summary>
        private void Shift(int dRow, int dCol, int times) {
            Grid g = Grid.instance;
            List<CellItem> piece = Piece();
            for (int n = 0; n < times; n++) {
                foreach (CellItem ci in piece) {
                    // IsFreeCellIndexGrid refuses rows past the floor; columns must stay in the row.
                    int c = ci.gridIndex % g.cols + dCol;
                    if (c < 0 || c >= g.cols || !g.IsFreeCellIndexGrid(ci.gridIndex + dRow * g.cols + dCol)) {
                        return;
                    }
                }
                foreach (CellItem ci in piece) {
                    ci.gridIndex += dRow * g.cols + dCol;
                }
            }
        }

        void Update() {
            Grid g = Grid.instance;
            // The tutorial plays the gestures itself; control comes back when it ends.
            if (Grid.isTutorialGoing || g.state == Grid.STATE.GameOver || g.state == Grid.STATE.LevelConstructor) {
                Init();
                return;
            }

            // Press and release frames only, touch first, as the other button classes read them.
            bool isDown;
            Vector3 screen;
            if (Input.touchCount > 0) {
                if (Input.GetTouch(0).phase.Equals(TouchPhase.Began)) {
                    isDown = true;
                }
                else if (Input.GetTouch(0).phase.Equals(TouchPhase.Ended)) {
                    isDown = false;
                }
                else {
                    return;
                }
                screen = Input.GetTouch(0).position;
            }
            else if (Input.GetMouseButtonDown(0)) {
                isDown = true;
                screen = Input.mousePosition;
            }
            else if (Input.GetMouseButtonUp(0)) {
                isDown = false;
                screen = Input.mousePosition;
            }
            else {
                return;
            }

            Vector3 w = Camera.main.ScreenToWorldPoint(screen);
            if (isDown) {
                _pressPos = w;
                _pressedButton = ButtonAt(w);
                _pressedInGrid = null == _pressedButton
                    && w.x >= g.upperLeftPoint.position.x && w.x <= g.lowerRightPoint.position.x
                    && w.y <= g.upperLeftPoint.position.y && w.y >= g.lowerRightPoint.position.y;
                return;
            }

            if (null != _pressedButton) {
                // A button acts when pressed and released on it.
                GameObject b = _pressedButton;
                _pressedButton = null;
                if (ButtonAt(w) == b) {
                    ButtonAction(b);
                }
                return;
            }

            if (_pressedInGrid && g.state == Grid.STATE.Running) {
                float dx = w.x - _pressPos.x, dy = w.y - _pressPos.y;
                if (Mathf.Abs(dx) < 0.5f * g.cellWidth && Mathf.Abs(dy) < 0.5f * g.cellHeight) {
                    GestureClick();
                }
                else if (Mathf.Abs(dy) > Mathf.Abs(dx)) {
                    if (dy > 0f) {
                        GestureUp();
                    }
                    else {
                        GestureDown(-dy);
                    }
                }
                else if (dx < 0f) {
                    GestureLeft(-dx);
                }
                else {
                    GestureRight(dx);
                }
            }
            _pressedInGrid = false;
        }

        /// <summary>
        /// The visible button whose rectangle (centred on it, sized by its lossyScale) holds the point.
        /// </summary>
        private GameObject ButtonAt(Vector3 w) {
            GameObject[] buttons = { buttonPause, buttonRestartLevel, buttonHome, buttonLeft, buttonRight, buttonDown, buttonRotate, buttonChangeColor };
            foreach (GameObject b in buttons) {
                if (!b.activeSelf || !b.renderer.enabled) {
                    continue;
                }
                Transform t = b.transform;
                Rect rect = new Rect(t.position.x - t.lossyScale.x * 0.5f, t.position.y - t.lossyScale.y * 0.5f, t.lossyScale.x, t.lossyScale.y);
                if (rect.Contains(new Vector3(w.x, w.y, 0f))) {
                    return b;
                }
            }
            return null;
        }

        private void ButtonAction(GameObject b) {
            Grid g = Grid.instance;
            if (b == buttonPause) {
                if (g.state == Grid.STATE.Running) {
                    g.state = Grid.STATE.Paused;
                }
                else if (g.state == Grid.STATE.Paused) {
                    g.state = Grid.STATE.Running;
                }
            }
            else if (b == buttonRestartLevel) {
                // A fresh load of the scene starts the level anew (RESUME_ENABLED is 0 by now).
                Application.LoadLevel(Application.loadedLevel);
            }
            else if (b == buttonHome) {
                // The game is saved running, so Resume continues it.
                if (g.state == Grid.STATE.Paused) {
                    g.state = Grid.STATE.Running;
                }
                g.SaveGrid();
                PlayerPrefs.SetInt("TetrisColor.ControlButtons.ButtonHome", 1);
                PlayerPrefs.SetInt("HomeButtonPressedInGame", 1);
                JalbeNor.LevelManager.SetReturnedFromGame(true);
                Application.LoadLevel(2);
            }
            else if (g.state != Grid.STATE.Running) {
                return;
            }
            else if (b == buttonLeft) {
                GestureLeft(g.cellWidth);
            }
            else if (b == buttonRight) {
                GestureRight(g.cellWidth);
            }
            else if (b == buttonDown) {
                GestureDown(g.rows * g.cellHeight);
            }
            else if (b == buttonRotate) {
                GestureUp();
            }
            else if (b == buttonChangeColor) {
                GestureClick();
            }
        }
    }
}
