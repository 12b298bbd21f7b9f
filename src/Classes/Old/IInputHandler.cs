/*
 * Callbacks that an input reader calls on the handler it was given: touch, hold, release and drag
 * with screen positions and the touched button's name, pinch deltas, double and multi taps, and
 * the back, menu and debug keys.
 */
using UnityEngine;

// receives the touches, drags and buttons CInput reads from the devices (CInput.SetInputHandler)
public interface IInputHandler
{
	void Input_Touch_Touch(Vector2 touch_pos, string butt_name);
	void Input_Touch_Hold(Vector2 touch_pos, string butt_name);
	void Input_Touch_HoldRelease(Vector2 touch_pos, string butt_name);
	void Input_Touch_Release(Vector2 touch_pos, string butt_name, bool was_dragging);
	float Input_Touch_Drag(Vector2 drag_delta, Vector2 touch_pos, Vector2 drag_delta_total);
	void Input_Touch_DragReleased(Vector2 touch_pos);
	void Input_Touch_DragEndRaw();
	void Input_Touch_Pinch(float pinch_delta);
	void Input_Touch_PinchRelease();
	void Input_Touch_DoubleTouch();
	void Input_Touch_MultiTap();
	void Input_Button_Back();
	void Input_Button_Menu();
	void Input_Button_Debug(KeyCode keycode);
}
