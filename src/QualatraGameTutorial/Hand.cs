using UnityEngine;

namespace QualatraGameTutorial
{
    /// <summary>
    /// The tutorial hand: SetHand shows it pressing at one point, dragging to another over
    /// `seconds` and lifting there. It sends OnDownHandMessage, OnDragHandMessage (each frame of
    /// the drag) and OnUpHandMessage to the grid's object, then hides.
    /// </summary>
    public class Hand : MonoBehaviour
    {
        public float seconds = 1f;

        private Vector3 _from, _to;
        private float _elapsed;
        private bool _moving;

        void Awake() {
            renderer.enabled = false;
        }

        public void SetHand(Vector3 from, Vector3 to) {
            _from = from;
            _to = to;
            _elapsed = 0f;
            _moving = true;
            transform.position = new Vector3(from.x, from.y, transform.position.z);
            renderer.enabled = true;
            Send("OnDownHandMessage");
        }

        void Update() {
            if (!_moving) {
                return;
            }
            _elapsed += Time.deltaTime;
            float t = Mathf.Clamp01(_elapsed / seconds);
            Vector3 p = Vector3.Lerp(_from, _to, t);
            transform.position = new Vector3(p.x, p.y, transform.position.z);
            if (t < 1f) {
                Send("OnDragHandMessage");
                return;
            }
            _moving = false;
            renderer.enabled = false;
            Send("OnUpHandMessage");
        }

        private void Send(string message) {
            TetrisColor.Grid.instance.gameObject.SendMessage(message);
        }
    }
}
