using UnityEngine;

namespace TetrisColor
{
    /// <summary>
    /// One item of the puzzle board. Grid sets its gridIndex (-1 while it waits in the next
    /// preview); each frame the item flies toward that cell's centre and reports when it is there.
    /// A TNT timer counts its timer down while it lies on the board.
    /// </summary>
    public class CellItem : MonoBehaviour
    {
        /// <summary>
        /// Grid's type numbers: the colours are 1..7 (its "&lt; 8" test), the specials 8..14.
        /// Saved strings store these numbers, so the values must not change.
        /// </summary>
        public enum CELL_TYPE {
            Blue = 1,
            Green,
            Lblue,
            Magenta,
            Orange,
            Red,
            Yellow,
            Tnt,
            Brick,
            TntTimer,
            Electric,
            RandomColor,
            Ice,
            Obstacle
        }

        public CELL_TYPE cellType;
        public int gridIndex = -1;
        public float timer, timerInit;
        public bool isOnTargetGridCell;

        private int _movingTo = -1;
        private float _speed;

        void Awake() {
            // A new item starts its countdown from timerInit; a loaded item gets both values from
            // its saved string afterwards.
            timer = timerInit;
        }

        /// <summary>
        /// Back to one cell's size after the item leaves the preview.
        /// </summary>
        public void SetInitLocalScale() {
            transform.localScale = new Vector3(Grid.instance.cellWidth, Grid.instance.cellHeight, 0.1f);
        }

        void Update() {
            Grid grid = Grid.instance;
            if (gridIndex < 0) {
                isOnTargetGridCell = false;
                _movingTo = -1;
                return;
            }

            Vector3 pos = transform.position;
            Vector3 target = grid.cells[gridIndex];
            float dist = Vector2.Distance(new Vector2(pos.x, pos.y), new Vector2(target.x, target.y));

            // A new target sets the speed so the whole way takes half a movement step at most.
            if (_movingTo != gridIndex) {
                _movingTo = gridIndex;
                _speed = Mathf.Max(dist, grid.cellHeight) / (0.5f * grid.delayMovement);
            }

            if (dist > 0.0001f) {
                float step = _speed * Time.deltaTime;
                if (step >= dist) {
                    pos.x = target.x;
                    pos.y = target.y;
                }
                else {
                    pos.x += (target.x - pos.x) * step / dist;
                    pos.y += (target.y - pos.y) * step / dist;
                }
                transform.position = pos;
                dist = Vector2.Distance(new Vector2(pos.x, pos.y), new Vector2(target.x, target.y));
            }
            isOnTargetGridCell = dist <= 0.0001f;

            if (cellType == CELL_TYPE.TntTimer && isOnTargetGridCell && timer > 0f
                && grid.state == Grid.STATE.Running && grid.cellItems.Contains(this)) {
                timer = Mathf.Max(0f, timer - Time.deltaTime);
            }
        }
    }
}
