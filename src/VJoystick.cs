/*
 * Turns an on-screen stick into two CrossPlatformInputManager virtual axes, and the W, A, S and D
 * keys write the same axes. The axes are registered in OnEnable and removed in OnDisable, so each
 * enable creates new ones. Pointer positions in screen pixels are scaled by k into canvas units,
 * and the stick offset is clamped to MovementRange and divided by it, giving axis values from -1
 * to 1. When IsJoystickFixed is false the base jumps under each press, IsFade shows and hides the
 * graphics, and IsReturnMove keeps the last axis values after release.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

public class VJoystick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    public Canvas canvas;
    public Camera camera;

    public GameObject BackStick;
    public GameObject Stick;

    public bool IsJoystickFixed;
    public bool IsReturnMove;
    public bool IsFade;

    public string horizontalAxisName = "Horizontal";
    public string verticalAxisName = "Vertical";
    public int MovementRange = 100;

    private Vector3 m_StartPosStick;
    private Vector3 m_StartPosBackStick;
    private CrossPlatformInputManager.VirtualAxis m_HorizontalVirtualAxis;
    private CrossPlatformInputManager.VirtualAxis m_VerticalVirtualAxis;
    private RectTransform backStickRect;
    private RectTransform stickRect;
    private Image backStickImage;
    private Image stickImage;
    /// <summary>
    /// Canvas units per screen pixel, e.g. a 1080-unit canvas on a 540-pixel-high camera gives 2.
    /// </summary>
    private float k;

    private void UpdateVirtualAxes(Vector3 value)
    {
        // m_StartPosStick is zero, so after the y flip and the x negation in the Update calls both
        // axes equal stick position over MovementRange: a stick at (50, -100) with range 100 gives
        // horizontal 0.5 and vertical -1.
        var delta = m_StartPosStick - value;
        delta.y = -delta.y;
        delta /= MovementRange;
        m_HorizontalVirtualAxis.Update(-delta.x);
        m_VerticalVirtualAxis.Update(delta.y);
    }

    public void OnDrag(PointerEventData eventData)
    {
        int newPos;
        Vector3 newDrag = Vector3.zero;
        // Pointer x in canvas units minus the base position, truncated to an int and clamped to
        // ±MovementRange; y below works the same way.
        newPos = (int)((eventData.position.x) * k - m_StartPosBackStick.x);
        newPos = Mathf.Clamp(newPos, -MovementRange, MovementRange);
        newDrag.x = newPos;
        newPos = (int)((eventData.position.y) * k - m_StartPosBackStick.y);
        newPos = Mathf.Clamp(newPos, -MovementRange, MovementRange);
        newDrag.y = newPos;
        stickRect.localPosition = new Vector3(m_StartPosStick.x + newDrag.x, m_StartPosStick.y + newDrag.y, m_StartPosStick.z + newDrag.z);
        UpdateVirtualAxes(stickRect.localPosition);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!IsJoystickFixed)
        {
            // In floating mode the press point becomes the reference that OnDrag measures from.
            backStickRect.anchoredPosition3D = eventData.position * k;
            m_StartPosBackStick = backStickRect.anchoredPosition3D;
        }

        if (IsFade)
        {
            backStickImage.CrossFadeAlpha(1, 0.1f, true);
            stickImage.CrossFadeAlpha(1, 0.1f, true);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // The stick graphic always recentres, but the axes are zeroed only when IsReturnMove is
        // false.
        stickRect.localPosition = Vector3.zero;

        if (!IsReturnMove)
        {
            UpdateVirtualAxes(stickRect.localPosition);
        }

        if (IsFade)
        {
            backStickImage.CrossFadeAlpha(0, 0.5f, true);
            stickImage.CrossFadeAlpha(0, 0.5f, true);
        }
    }

    void Start()
    {
        backStickRect = BackStick.GetComponent<RectTransform>();
        stickRect = Stick.GetComponent<RectTransform>();
        backStickImage = BackStick.GetComponent<Image>();
        stickImage = Stick.GetComponent<Image>();

        m_StartPosStick = Vector3.zero;
        m_StartPosBackStick = backStickRect.anchoredPosition3D;
        k = canvas.GetComponent<RectTransform>().rect.height / camera.pixelHeight;
    }

    void OnEnable()
    {
        CreateVirtualAxes();
    }

    void OnDisable()
    {
        m_HorizontalVirtualAxis.Remove();
        m_VerticalVirtualAxis.Remove();
    }

    private void CreateVirtualAxes()
    {
        
        m_HorizontalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(horizontalAxisName);
        CrossPlatformInputManager.RegisterVirtualAxis(m_HorizontalVirtualAxis);

        m_VerticalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(verticalAxisName);
        CrossPlatformInputManager.RegisterVirtualAxis(m_VerticalVirtualAxis);

        // OnEnable runs before Start on first activation, so k is set before any pointer event,
        // and it is computed again on each enable.
        k = canvas.GetComponent<RectTransform>().rect.height / camera.pixelHeight;
    }

    /// <summary>
    /// Restores the base's saved position and zeroes both axes; the stick graphic is not moved.
    /// </summary>
    public void Reset(){
        backStickRect.anchoredPosition3D = m_StartPosBackStick;
        m_HorizontalVirtualAxis.Update(0);
        m_VerticalVirtualAxis.Update(0);
    }

    private void Update(){
        // Held keys write the axis every frame; when opposite keys are held, the later check wins,
        // so S beats W and D beats A.
        if (Input.GetKey(KeyCode.W))
        {
			m_VerticalVirtualAxis.Update(1);
        }
        if (Input.GetKey(KeyCode.S))
        {
			m_VerticalVirtualAxis.Update(-1);
        }
        if (Input.GetKey(KeyCode.A))
        {
			m_HorizontalVirtualAxis.Update(-1);
        }
        if (Input.GetKey(KeyCode.D))
        {
			m_HorizontalVirtualAxis.Update(1);
        }

        // Releasing any of the keys writes 0 to its axis.
        if (Input.GetKeyUp(KeyCode.W))
        {
			m_VerticalVirtualAxis.Update(0);
        }
        if (Input.GetKeyUp(KeyCode.S))
        {
			m_VerticalVirtualAxis.Update(0);
        }
        if (Input.GetKeyUp(KeyCode.A))
        {
			m_HorizontalVirtualAxis.Update(0);
        }
        if (Input.GetKeyUp(KeyCode.D))
        {
			m_HorizontalVirtualAxis.Update(0);
        }
    }
}
