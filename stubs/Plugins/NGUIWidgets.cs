// Stand-in for the NGUI plug-in (Tasharen, 2.x and 3.x names mixed): widgets, panels and tweens.
// A stand-in written from the game's call sites: widgets keep what is set and draw nothing;
// tweens move their value to the end value over their duration (in real time, so they also run while timeScale is 0).
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
}

public class UIFont : MonoBehaviour
{
}

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public int depth;
    public int width = 100;

    public float alpha
    {
        get { return color.a; }
    }

    /// <summary>
    /// The body is empty here; NGUI's version resizes the widget to the native size of its sprite
    /// or texture.
    /// </summary>
    public void MakePixelPerfect()
    {
    }
}

public class UILabel : UIWidget
{
    public enum Effect { None, Shadow, Outline }

    public string text = "";
    public Effect effectStyle = Effect.None;
    public UIFont bitmapFont;
}

public class UISprite : UIWidget
{
    public string spriteName = "";
    public UIAtlas atlas;
}

public class UISlicedSprite : UISprite
{
}

public class UIFilledSprite : UISprite
{
    public float fillAmount = 1f;
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
}

public class UIPanel : MonoBehaviour
{
}

public class UIRoot : MonoBehaviour
{
    public int manualHeight = 720;
}

//------------------------------------------------------------------
// Tweens: Begin(go, duration, to) starts from the current value; when a one-shot tween ends it
// disables itself and sends callWhenFinished to eventReceiver.
public abstract class UITweener : MonoBehaviour
{
    public enum Style { Once, Loop, PingPong }

    public Style style = Style.Once;
    public float duration = 1f;
    public GameObject eventReceiver;
    public string callWhenFinished;

    private float m_Elapsed;
    private float m_LastRealTime;

    protected abstract void OnUpdate(float factor);

    void OnEnable()
    {
        m_LastRealTime = Time.realtimeSinceStartup;
    }

    void Update()
    {
        float now = Time.realtimeSinceStartup;
        m_Elapsed += Mathf.Max(0f, now - m_LastRealTime);
        m_LastRealTime = now;
        float factor = duration > 0f ? m_Elapsed / duration : 1f;
        if (style == Style.Loop)
        {
            OnUpdate(factor - Mathf.Floor(factor));
        }
        else if (style == Style.PingPong)
        {
            factor = factor % 2f;
            OnUpdate(factor > 1f ? 2f - factor : factor);
        }
        else if (factor < 1f)
        {
            OnUpdate(factor);
        }
        else
        {
            OnUpdate(1f);
            enabled = false;
            if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
            {
                eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    protected static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T tween = go.GetComponent<T>();
        if (tween == null)
        {
            tween = go.AddComponent<T>();
        }
        tween.style = Style.Once;
        tween.duration = duration;
        tween.m_Elapsed = 0f;
        tween.m_LastRealTime = Time.realtimeSinceStartup;
        tween.enabled = true;
        return tween;
    }
}

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    protected override void OnUpdate(float factor)
    {
        UIWidget widget = GetComponentInChildren<UIWidget>();
        if (widget != null)
        {
            widget.color = new Color(Mathf.Lerp(from.r, to.r, factor), Mathf.Lerp(from.g, to.g, factor), Mathf.Lerp(from.b, to.b, factor), Mathf.Lerp(from.a, to.a, factor));
        }
    }

    public static TweenColor Begin(GameObject go, float duration, Color color)
    {
        UIWidget widget = go.GetComponentInChildren<UIWidget>();
        TweenColor tween = Begin<TweenColor>(go, duration);
        tween.from = widget != null ? widget.color : color;
        tween.to = color;
        return tween;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor)
    {
        transform.localPosition = Vector3.Lerp(from, to, factor);
    }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 position)
    {
        TweenPosition tween = Begin<TweenPosition>(go, duration);
        tween.from = go.transform.localPosition;
        tween.to = position;
        return tween;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void OnUpdate(float factor)
    {
        transform.localScale = Vector3.Lerp(from, to, factor);
    }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale tween = Begin<TweenScale>(go, duration);
        tween.from = go.transform.localScale;
        tween.to = scale;
        return tween;
    }
}
