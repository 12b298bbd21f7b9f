/*
 * Component on a label that writes the messages held in a queue, one per line. It can also wrap an
 * operator's name in an inline color tag for that operator.
 */
using UnityEngine;
using System.Collections.Generic;

public class CTextOutput : MonoBehaviour 
{
	private const int MAX_MESSAGES_COUNT = 5;

	private UILabel m_Label;
	private TweenColor m_TweenColor;
	
	private Queue<string> m_MessageList = new Queue<string>();

	void Awake()
	{
		m_Label = gameObject.GetComponent<UILabel>();
	}

	public static void AddMessage(string message, int operator_idx)
	{
	}

	private string GetOperatorName(int operator_idx)
	{
		Color col = CCharacterManager.GetOperatorColor(operator_idx);
		return "[" + CTools.GetColorStringForColor(col) + CCharacterManager.GetNameForIdx(operator_idx) + "[-]]";
	}

	private void RefreshText()
	{
		m_Label.text = string.Empty;

		foreach(string text in m_MessageList)
		{
			m_Label.text += text + "\n";
		}
	}
}
