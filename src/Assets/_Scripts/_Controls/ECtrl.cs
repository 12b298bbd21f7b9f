// bit flags of CGamepadControls.EnableControls' allowed mask, bits in the pad's button order
public enum ECtrl
{
	BUTTON_A     = 1 << 0,
	BUTTON_B     = 1 << 1,
	BUTTON_X     = 1 << 2,
	BUTTON_Y     = 1 << 3,
	BUTTON_LB    = 1 << 4,
	BUTTON_RB    = 1 << 5,
	BUTTON_BACK  = 1 << 6,
	BUTTON_START = 1 << 7
}
