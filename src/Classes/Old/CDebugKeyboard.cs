/*
 * A single component, kept in a static field, collects keystrokes in Update. ShowKeyboard creates
 * its GameObject on first use and clears the text. PressedEnter splits the text, destroys the
 * object and clears the field before handing the parts to CControlEvents, so each command needs a
 * new ShowKeyboard.
 */
using UnityEngine;

// Debug command line. ShowKeyboard opens it; the typed letter and space keys build a command
// "<event> [<number> [<text>]]" that Enter runs as a control event.
public class CDebugKeyboard : MonoBehaviour
{
    private const string c_TypedChars = "abcdefghijklmnopqrstuvwxyz";

    private static CDebugKeyboard s_Instance = null;

    private string m_Text = string.Empty;

    //-------------------------------------------------------------------
    public static void ShowKeyboard()
    {
        if (s_Instance == null)
        {
            s_Instance = new GameObject("_DebugKeyboard").AddComponent<CDebugKeyboard>();
        }
        s_Instance.m_Text = string.Empty;
        Debug.Log("CDebugKeyboard: type a command, Enter runs it");
    }

    //-------------------------------------------------------------------
    public static void PressedEnter()
    {
        if (s_Instance == null)
        {
            return;
        }

        // The limit of 3 keeps further spaces inside the third part, e.g. "spawn 2 a b" gives
        // spawn, 2 and "a b". Trim drops outer spaces, so an empty text gives one empty part.
        string[] parts = s_Instance.m_Text.Trim().Split(new char[] { ' ' }, 3);
        Destroy(s_Instance.gameObject);
        s_Instance = null;

        if (parts[0].Length == 0)
        {
            return;
        }

        int eventIdx = 0;
        if (parts.Length > 1)
        {
            // A missing second part leaves the index at 0, and TryParse also writes 0 when the
            // part is not a number.
            int.TryParse(parts[1], out eventIdx);
        }
        Debug.Log("CDebugKeyboard: " + string.Join(" ", parts));
        CControlEvents.ProcessControlEvents(parts[0], eventIdx, false, Vector3.zero, -1, parts.Length > 2 ? parts[2] : string.Empty);
    }

    //-------------------------------------------------------------------
    public static void ResetInstance()
    {
        s_Instance = null;
    }

    //-------------------------------------------------------------------
    void Update()
    {
        // Enter is checked first and returns at once, since PressedEnter destroys this object.
        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            PressedEnter();
            return;
        }
        if (Input.GetKeyDown(KeyCode.Space))
        {
            m_Text += " ";
        }
        // Each letter key pressed down this frame is appended in list order.
        foreach (char c in c_TypedChars)
        {
            if (Input.GetKeyDown(c.ToString()))
            {
                m_Text += c;
            }
        }
    }
}
