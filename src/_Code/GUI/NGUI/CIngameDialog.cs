/*
 * A dialog component placed in the level, where each node index picks one text id. The static
 * finder scans all loaded dialogs and returns the first one flagged to play at level start. The
 * per-node getters look the id up in CText for the text, the speaker or the voice-over file. The
 * event, fade and talk-image fields are inspector data with no use in this file.
 */
using UnityEngine;
using System.Collections;

//----------------------------------------------------------
// One in-game dialog: its nodes are text ids of the string table (speaker and voice-over file come with the text).
public class CIngameDialog : MonoBehaviour
{
	public string		m_InternalName				= string.Empty;
	public bool			m_PlayOnLevelInit			= false;		// played by CLevelInit when the level starts
	public string[]		m_DialogTextIds				= new string[0];

	public int			m_FadeInOutBeforeNode		= -1;

	public EGameEvent	m_GameEventToRun			= CGameEvents.EEventMarkedData.INVALID;
	public string		m_GameEventStringPar		= string.Empty;
	public GameObject	m_GameEventGOPar			= null;
	public int			m_RunEventBeforeNodeIdx		= -1;
	public float		m_DelayNextNodeOnEvent		= 0.0f;

	public bool			m_SaidByEventInstigator		= false;

	public string[]		m_TalkImagesBitmapNames		= new string[0];
	public int[]		m_TalkImagesDialogNodeIdx	= new int[0];

	//----------------------------------------------------------
	public static CIngameDialog GetLevelInitDialog()
	{
		// FindObjectsOfType has no defined order, so if several dialogs are flagged, any one of
		// them may be returned; null when none is.
		CIngameDialog[] dialogs = FindObjectsOfType(typeof(CIngameDialog)) as CIngameDialog[];
		foreach (CIngameDialog dialog in dialogs)
		{
			if (dialog.m_PlayOnLevelInit)
			{
				return dialog;
			}
		}
		return null;
	}

	//----------------------------------------------------------
	public int GetDialogNodeCount()
	{
		return m_DialogTextIds.Length;
	}

	public string GetTextString(int nodeIdx, string suffix = "")
	{
		// The suffix is appended to the id before the lookup, e.g. id X_1 with suffix _B looks up
		// X_1_B.
		return CText.GetText(m_DialogTextIds[nodeIdx] + suffix);
	}

	public string GetTextSpeakerName(int nodeIdx)
	{
		return CText.GetTextSpeaker(m_DialogTextIds[nodeIdx]);
	}

	public string GetTextVOFileName(int nodeIdx)
	{
		string fileName;
		// Only the out file name is kept; the returned text is dropped.
		CText.GetText(m_DialogTextIds[nodeIdx], string.Empty, out fileName);
		return fileName;
	}
}
