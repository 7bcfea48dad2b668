using UnityEngine;
using UnityEngine.EventSystems;

namespace Base
{
    /// <summary>
    /// An orthographic 2D camera: drag to pan, wheel and pinch to zoom, animated moves and zooms,
    /// all kept inside the bounds and zoom limits; a click or tap that was not a drag and that the
    /// UI did not take is a press on the world under the pointer (Press).
    /// </summary>
    public class BaseCamera2D : BaseMonoBehaviour
    {
        // Set by BaseInputManager.uiClicked: the UI took this frame's click.
        internal static bool uiClicked;

        const float dragPixels = 10f;  // a pointer that moves further than this while held drags instead of pressing

        [HideInInspector]
        public Camera cam;

        public bool canPress = true;
        public bool canDrag = true;
        public bool canPinch = true;
        public bool canWheel = true;

        public bool useScaledTime = true;
        public float startPosX, startPosY;
        public float leftBound, rightBound, bottomBound, topBound;
        public float zoomStart = 5f;
        public float zoomMin = 1f;
        public float zoomMax = 10f;
        public float zoomStep = 1f;   // size change per wheel unit
        public float pinchStep = 0.01f;  // size change per pixel the two fingers close or open

        Vector2 moveFrom, moveTo;
        float moveTime, moveElapsed;
        bool moving;
        float zoomFrom, zoomTo;
        float zoomTime, zoomElapsed;
        bool zooming;

        Vector3 pointerStart, pointerLast;
        bool dragging;

        protected virtual void Awake()
        {
            cam = GetComponent<Camera>();
        }

        void Start()
        {
            ResetCamera();
        }

        // Takes the start position and zoom at once, dropping any animation.
        public void ResetCamera()
        {
            moving = false;
            zooming = false;
            cam.orthographicSize = Mathf.Clamp(zoomStart, zoomMin, zoomMax);
            SetXY(new Vector2(startPosX, startPosY));
        }

        public void MoveCamera(Vector3 pos, float time)
        {
            moving = false;
            if (time <= 0f)
            {
                SetXY(pos);
                return;
            }
            moveFrom = transform.position;
            moveTo = pos;  // clamped on the way, at the zoom of each frame
            moveTime = time;
            moveElapsed = 0f;
            moving = true;
        }

        public void ZoomCamera(float zoom, float time)
        {
            zooming = false;
            if (time <= 0f)
            {
                SetSize(zoom);
                return;
            }
            zoomFrom = cam.orthographicSize;
            zoomTo = Mathf.Clamp(zoom, zoomMin, zoomMax);
            zoomTime = time;
            zoomElapsed = 0f;
            zooming = true;
        }

        public bool IsMoving() { return moving; }

        public bool IsZooming() { return zooming; }

        public void ZoomIn(float amount)
        {
            zooming = false;
            SetSize(cam.orthographicSize - amount);
        }

        public void ZoomOut(float amount)
        {
            zooming = false;
            SetSize(cam.orthographicSize + amount);
        }

        // A click (mouseButton its index) or a tap (-1) on the world; hit is empty when nothing is there.
        protected virtual void Press(RaycastHit2D hit, int mouseButton) { }

        void Update()
        {
            float dt = useScaledTime ? Time.deltaTime : Time.unscaledDeltaTime;
            if (zooming)
            {
                zoomElapsed += dt;
                zooming = zoomElapsed < zoomTime;
                SetSize(Mathf.Lerp(zoomFrom, zoomTo, Mathf.SmoothStep(0f, 1f, zoomElapsed / zoomTime)));
            }
            if (moving)
            {
                moveElapsed += dt;
                moving = moveElapsed < moveTime;
                SetXY(Vector2.Lerp(moveFrom, moveTo, Mathf.SmoothStep(0f, 1f, moveElapsed / moveTime)));
            }

            if (Input.touchCount == 0)
                UpdateMouse();
            else if (Input.touchCount == 1)
                UpdateTouch(Input.GetTouch(0));
            else
                UpdatePinch(Input.GetTouch(0), Input.GetTouch(1));
        }

        void UpdateMouse()
        {
            if (canWheel && Input.mouseScrollDelta.y != 0f)
            {
                zooming = false;
                SetSize(cam.orthographicSize - Input.mouseScrollDelta.y * zoomStep);
            }

            if (Input.GetMouseButtonDown(0))
                PointerDown(Input.mousePosition);
            else if (Input.GetMouseButton(0))
                PointerHeld(Input.mousePosition);

            for (int button = 0; button < 3; button++)
            {
                if (Input.GetMouseButtonUp(button) && !(button == 0 && dragging))
                    PointerPress(Input.mousePosition, button);
            }
        }

        void UpdateTouch(Touch touch)
        {
            if (touch.phase == TouchPhase.Began)
                PointerDown(touch.position);
            else if (touch.phase == TouchPhase.Moved)
                PointerHeld(touch.position);
            else if (touch.phase == TouchPhase.Ended && !dragging)
                PointerPress(touch.position, -1);
        }

        void UpdatePinch(Touch a, Touch b)
        {
            // A pinch is never a tap.
            dragging = true;
            if (!canPinch)
                return;
            float now = (a.position - b.position).magnitude;
            float before = ((a.position - a.deltaPosition) - (b.position - b.deltaPosition)).magnitude;
            zooming = false;
            SetSize(cam.orthographicSize - (now - before) * pinchStep);
        }

        void PointerDown(Vector3 screen)
        {
            pointerStart = screen;
            pointerLast = screen;
            dragging = false;
        }

        void PointerHeld(Vector3 screen)
        {
            if (!canDrag)
                return;
            if (!dragging && (screen - pointerStart).magnitude > dragPixels)
                dragging = true;
            if (dragging)
            {
                moving = false;
                Vector3 delta = cam.ScreenToWorldPoint(pointerLast) - cam.ScreenToWorldPoint(screen);
                SetXY((Vector2)transform.position + (Vector2)delta);
            }
            pointerLast = screen;
        }

        void PointerPress(Vector3 screen, int button)
        {
            if (!canPress || uiClicked || (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject()))
                return;
            Press(Physics2D.Raycast(cam.ScreenToWorldPoint(screen), Vector2.zero), button);
        }

        void SetSize(float size)
        {
            cam.orthographicSize = Mathf.Clamp(size, zoomMin, zoomMax);
            SetXY(transform.position);
        }

        // Moves x and y (z stays), kept so the view stays inside the bounds.
        void SetXY(Vector2 pos)
        {
            Vector2 p = Clamped(pos, cam.orthographicSize);
            transform.position = new Vector3(p.x, p.y, transform.position.z);
        }

        // On an axis where the view is larger than the bounds, the view is centred on them.
        Vector2 Clamped(Vector2 pos, float size)
        {
            float halfWidth = size * cam.aspect;
            return new Vector2(ClampAxis(pos.x, leftBound, rightBound, halfWidth), ClampAxis(pos.y, bottomBound, topBound, size));
        }

        static float ClampAxis(float value, float min, float max, float half)
        {
            if (max - min < 2f * half)
                return (min + max) / 2f;
            return Mathf.Clamp(value, min + half, max - half);
        }
    }
}
