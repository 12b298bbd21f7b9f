// Stand-in for the NGUI plug-in (Tasharen, 2.x and 3.x names mixed): the event camera and the input-driven components.
// A stand-in written from the game's call sites. UICamera.Click(go) does what NGUI's camera does when the player
// clicks a widget: OnHover(true), OnPress(true), OnPress(false), OnClick are sent to the object by SendMessage.
using System;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public enum ControlScheme { Mouse, Touch, Controller }

    public static GameObject selectedObject { get; set; }
    public static ControlScheme currentScheme { get; set; }
    public static GameObject hoveredObject;
    public static int currentTouchID = -1;   // -1 left mouse button, -2 right, 0+ touches

    public bool useController = true;

    // A left mouse click on the widget object 'go' (the player's `click PATH`).
    public static void Click(GameObject go)
    {
        if (go == null || !go.activeInHierarchy)
        {
            Debug.Log("UICamera.Click: " + (go == null ? "no object" : go.name + " is not active") + ", nothing clicked");
            return;
        }
        currentTouchID = -1;
        hoveredObject = go;
        selectedObject = go;
        go.SendMessage("OnHover", true, SendMessageOptions.DontRequireReceiver);
        go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
        go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
    }

    // The nearest collider on the layer of an enabled UI camera, under the screen point.
    public static bool Raycast(Vector2 pos, out RaycastHit hit)
    {
        hit = new RaycastHit();
        bool found = false;
        foreach (UICamera uiCamera in FindObjectsOfType(typeof(UICamera)))
        {
            Camera cam = uiCamera.GetComponent<Camera>();
            RaycastHit candidate;
            if (uiCamera.enabled && cam != null && cam.enabled
                && Physics.Raycast(cam.ScreenPointToRay(pos), out candidate, Mathf.Infinity, 1 << uiCamera.gameObject.layer)
                && (!found || candidate.distance < hit.distance))
            {
                hit = candidate;
                found = true;
            }
        }
        return found;
    }
}

public class UIEventListener : MonoBehaviour
{
    public Action<GameObject> onClick;
    public Action<GameObject, bool> onPress;
    public Action<GameObject, bool> onHover;

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        return listener != null ? listener : go.AddComponent<UIEventListener>();
    }

    void OnClick() { if (onClick != null) onClick(gameObject); }
    void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }
    void OnHover(bool isOver) { if (onHover != null) onHover(gameObject, isOver); }
}

// Sends functionName to target (its own object when target is null) with the sender as argument.
public class UIButtonMessage : MonoBehaviour
{
    public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease }

    public GameObject target;
    public string functionName;
    public Trigger trigger = Trigger.OnClick;
    public bool includeChildren;

    void OnClick() { if (trigger == Trigger.OnClick) Send(); }
    void OnHover(bool isOver) { if (trigger == (isOver ? Trigger.OnMouseOver : Trigger.OnMouseOut)) Send(); }
    void OnPress(bool isPressed) { if (trigger == (isPressed ? Trigger.OnPress : Trigger.OnRelease)) Send(); }

    void Send()
    {
        if (!enabled || string.IsNullOrEmpty(functionName))
        {
            return;
        }
        GameObject receiver = target != null ? target : gameObject;
        if (includeChildren)
        {
            receiver.BroadcastMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            receiver.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }
}

public class UIButtonKeys : MonoBehaviour
{
    public bool startsSelected;
    public UIButtonKeys selectOnUp;
    public UIButtonKeys selectOnDown;
    public UIButtonKeys selectOnLeft;
    public UIButtonKeys selectOnRight;
}

public class UIButtonColor : MonoBehaviour
{
    public GameObject tweenTarget;
}

public class UIButton : UIButtonColor
{
}

namespace AnimationOrTween
{
    public enum EnableCondition { DoNothing, EnableThenPlay }

    public enum DisableCondition { DoNotDisable, DisableAfterForward }
}

// On a click, plays clipName on the target animation (the object's own animation when target is null);
// when the clip ends, the target may be disabled and callWhenFinished is sent to eventReceiver.
public class UIPlayAnimation : MonoBehaviour
{
    public Animation target;
    public string clipName;
    public AnimationOrTween.EnableCondition ifDisabledOnPlay = AnimationOrTween.EnableCondition.DoNothing;
    public AnimationOrTween.DisableCondition disableWhenFinished = AnimationOrTween.DisableCondition.DoNotDisable;
    public GameObject eventReceiver;
    public string callWhenFinished;

    void OnClick()
    {
        if (enabled)
        {
            Play(true);
        }
    }

    public void Play(bool forward)
    {
        Animation anim = target != null ? target : GetComponent<Animation>();
        if (anim == null)
        {
            return;
        }
        if (!anim.gameObject.activeInHierarchy && ifDisabledOnPlay == AnimationOrTween.EnableCondition.EnableThenPlay)
        {
            anim.gameObject.SetActive(true);
        }
        if (!anim.gameObject.activeInHierarchy)
        {
            return;
        }
        if (string.IsNullOrEmpty(clipName))
        {
            anim.Play();
        }
        else
        {
            anim.Play(clipName);
        }
        ActiveAnimation active = anim.GetComponent<ActiveAnimation>();
        if (active == null)
        {
            active = anim.gameObject.AddComponent<ActiveAnimation>();
        }
        active.m_Animation = anim;
        active.m_ClipName = clipName;
        active.m_DisableWhenFinished = forward && disableWhenFinished == AnimationOrTween.DisableCondition.DisableAfterForward;
        active.m_EventReceiver = eventReceiver;
        active.m_CallWhenFinished = callWhenFinished;
        active.enabled = true;
    }
}

// Watches the clip that UIPlayAnimation started on its object and does what is asked when it ends.
internal class ActiveAnimation : MonoBehaviour
{
    internal Animation m_Animation;
    internal string m_ClipName;
    internal bool m_DisableWhenFinished;
    internal GameObject m_EventReceiver;
    internal string m_CallWhenFinished;

    void Update()
    {
        if (m_Animation != null && (string.IsNullOrEmpty(m_ClipName) ? m_Animation.isPlaying : m_Animation.IsPlaying(m_ClipName)))
        {
            return;
        }
        enabled = false;
        if (m_DisableWhenFinished)
        {
            gameObject.SetActive(false);
        }
        if (m_EventReceiver != null && !string.IsNullOrEmpty(m_CallWhenFinished))
        {
            m_EventReceiver.SendMessage(m_CallWhenFinished, null, SendMessageOptions.DontRequireReceiver);
        }
    }
}

// A changed value is announced: `current` is set and functionName is sent to eventReceiver (own object when null).
public class UIProgressBar : MonoBehaviour
{
    public static UIProgressBar current;

    public GameObject eventReceiver;
    public string functionName;

    private float m_Value = 1f;

    public float value
    {
        get { return m_Value; }
        set
        {
            float newValue = Mathf.Clamp01(value);
            if (newValue == m_Value)
            {
                return;
            }
            m_Value = newValue;
            UIProgressBar previous = current;
            current = this;
            UIToggle.Notify(gameObject, eventReceiver, functionName);
            current = previous;
        }
    }
}

public class UISlider : UIProgressBar
{
}

// A click flips the value; a changed value is announced as on UIProgressBar.
public class UIToggle : MonoBehaviour
{
    public static UIToggle current;

    public GameObject eventReceiver;
    public string functionName;

    private bool m_Value;

    public bool value
    {
        get { return m_Value; }
        set
        {
            if (value == m_Value)
            {
                return;
            }
            m_Value = value;
            UIToggle previous = current;
            current = this;
            Notify(gameObject, eventReceiver, functionName);
            current = previous;
        }
    }

    void OnClick()
    {
        if (enabled)
        {
            value = !value;
        }
    }

    internal static void Notify(GameObject self, GameObject receiver, string function)
    {
        if (!string.IsNullOrEmpty(function))
        {
            (receiver != null ? receiver : self).SendMessage(function, null, SendMessageOptions.DontRequireReceiver);
        }
    }
}
